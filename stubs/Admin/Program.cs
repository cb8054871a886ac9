// Stand-in for the SharePoint farm's admin tools and list forms, working on the content file that the
// SP_CONTENT_FILE setting names. Run it from the site's bin folder, so that it finds the parts' assemblies.
//   Admin.exe activate <Feature.xml> <web URL>
//   Admin.exe add-item <web URL> <list title> [<field>=<value> ...] [--attach <file> ...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint;

namespace Admin
{
    /// <summary>
    /// A console tool that either activates a feature on a web or adds one list item. Activation
    /// refuses a feature already recorded on the web, copies the Receiver entries of its element
    /// manifests into the web's element, saves it, then runs the feature's receiver if one is
    /// named. Adding stores the field=value pairs, saves the item, then copies each --attach file
    /// into the item's attachment folder. It exits 0, or 2 on unrecognised arguments.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "activate")
                Activate(args[1], new SPSite(args[2]).OpenWeb());
            else if (args.Length >= 3 && args[0] == "add-item")
                AddItem(new SPSite(args[1]).OpenWeb().Lists[args[2]], args.Skip(3).ToArray());
            else
            {
                Console.Error.WriteLine("usage: Admin.exe activate <Feature.xml> <web URL>\n"
                    + "       Admin.exe add-item <web URL> <list title> [<field>=<value> ...] [--attach <file> ...]");
                return 2;
            }
            return 0;
        }

        /// <summary>Registers the element manifests' receivers on the web's lists of their template, then calls the feature's receiver.</summary>
        static void Activate(string featureFile, SPWeb web)
        {
            XElement feature = XElement.Load(featureFile);
            XNamespace ns = feature.Name.Namespace;
            string id = (string)feature.Attribute("Id");
            if (web.El.Elements("Feature").Any(f => (string)f.Attribute("ID") == id))
                throw new InvalidOperationException("Feature " + id + " is already activated on " + web.Url);
            web.El.Add(new XElement("Feature", new XAttribute("ID", id)));
            foreach (XElement manifest in feature.Descendants(ns + "ElementManifest"))
                foreach (XElement receivers in XElement.Load(Path.Combine(Path.GetDirectoryName(featureFile), (string)manifest.Attribute("Location"))).Elements(ns + "Receivers"))
                    web.El.Add(receivers.Elements(ns + "Receiver").Select(r => new XElement("Receiver",
                        new XAttribute("ListTemplateId", (string)receivers.Attribute("ListTemplateId")),
                        new XAttribute("Type", (string)r.Element(ns + "Type")),
                        new XAttribute("Assembly", (string)r.Element(ns + "Assembly")),
                        new XAttribute("Class", (string)r.Element(ns + "Class")))));
            SPStore.Save(web.El);
            if (feature.Attribute("ReceiverClass") != null)
            {
                var receiver = (SPFeatureReceiver)Activator.CreateInstance((string)feature.Attribute("ReceiverAssembly"), (string)feature.Attribute("ReceiverClass")).Unwrap();
                receiver.FeatureActivated(new SPFeatureReceiverProperties { Feature = new SPFeature { Parent = web } });
            }
            Console.WriteLine("Activated " + (string)feature.Attribute("Title") + " on " + web.Url);
        }

        static void AddItem(SPList list, string[] args)
        {
            SPListItem item = list.Items.Add();
            var files = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--attach")
                    files.Add(args[++i]);
                else
                    item[args[i].Substring(0, args[i].IndexOf('='))] = args[i].Substring(args[i].IndexOf('=') + 1);
            }
            item.Update();
            foreach (string file in files)
                SPStore.WriteFile(item.Attachments.UrlPrefix + Path.GetFileName(file), File.ReadAllBytes(file));
            Console.WriteLine("Added item " + item.ID + " to " + list.Title);
        }
    }
}
