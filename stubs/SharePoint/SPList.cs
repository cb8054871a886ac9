// Stand-in for SharePoint's lists, fields, views, items, attachments and files. Lists, fields and views
// are kept in SharePoint's own schema XML inside the <Site> element of the content file.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Lists, fields, views and items read and write XML elements under the web's element, saving
    /// them through SPStore. A new item gets its ID, Created and Author only on its first Update.
    /// That Update then runs the ItemAdded receivers that are registered for its list's template.
    /// Library files and attachments are kept as files at paths that SPStore derives from their
    /// URLs.
    /// </summary>
    public enum SPListTemplateType { GenericList = 100, SolutionCatalog = 121 }

    public enum SPFieldType { Text, Note, URL }

    public enum SPAddFieldOptions { Default }

    public class SPListCollection : List<SPList>
    {
        readonly SPWeb web;

        internal SPListCollection(SPWeb web) : base(web.El.Elements("List").Select(l => SPList.For(web, l))) => this.web = web;

        /// <summary>
        /// A missing title throws InvalidOperationException from First here, whereas SharePoint
        /// throws ArgumentException.
        /// </summary>
        public SPList this[string strListName] => this.First(l => l.Title == strListName);

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            Guid id = Guid.NewGuid();
            web.El.Add(new XElement("List", new XAttribute("ID", id), new XAttribute("Title", title),
                new XAttribute("Description", description), new XAttribute("Template", (int)templateType),
                new XAttribute("Url", templateType == SPListTemplateType.SolutionCatalog ? "_catalogs/solutions" : "Lists/" + title),
                new XAttribute("OnQuickLaunch", false),
                XElement.Parse("<Field Type='Text' Name='Title' DisplayName='Title' Required='TRUE'/>"),
                XElement.Parse("<View Name='All Items' DefaultView='TRUE'><ViewFields><FieldRef Name='Attachments'/><FieldRef Name='LinkTitle'/></ViewFields><Query/></View>")));
            SPStore.Save(web.El);
            return id;
        }
    }

    public class SPList
    {
        internal readonly XElement El;
        internal readonly SPWeb Web;

        internal SPList(SPWeb web, XElement element)
        {
            Web = web;
            El = element;
        }

        internal static SPList For(SPWeb web, XElement element) =>
            (int)element.Attribute("Template") == (int)SPListTemplateType.GenericList ? new SPList(web, element) : new SPDocumentLibrary(web, element);

        internal string RootUrl => Web.Url + "/" + (string)El.Attribute("Url");

        public string Title => (string)El.Attribute("Title");

        public bool OnQuickLaunch
        {
            get => (bool)El.Attribute("OnQuickLaunch");
            set => El.SetAttributeValue("OnQuickLaunch", value);
        }

        public SPFieldCollection Fields => new SPFieldCollection(this);

        public SPView DefaultView => new SPView(El.Elements("View").First(v => (string)v.Attribute("DefaultView") == "TRUE"));

        public SPListItemCollection Items => new SPListItemCollection(this, El.Elements("Item").Select(i => new SPListItem(this, i)));

        public SPListItem GetItemById(int id) => Items.GetItemById(id);

        /// <summary>Honours the query's OrderBy, the only part of CAML that the parts use.</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            IEnumerable<SPListItem> items = Items;
            // Where clauses are ignored, unlike SharePoint, and values sort as ordinal strings, so
            // "10" comes before "9" where SharePoint would order numbers by value.
            foreach (XElement order in XElement.Parse("<Query>" + query.Query + "</Query>").Descendants("FieldRef").Reverse())
            {
                string name = (string)order.Attribute("Name");
                Func<SPListItem, string> key = i => Convert.ToString(i[name]);
                items = (string)order.Attribute("Ascending") == "FALSE"
                    ? items.OrderByDescending(key, StringComparer.Ordinal) : items.OrderBy(key, StringComparer.Ordinal);
            }
            return new SPListItemCollection(this, items);
        }

        public void Update() => SPStore.Save(El);
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, XElement element) : base(web, element) { }

        public SPFolder RootFolder => new SPFolder(this);
    }

    public class SPFolder
    {
        internal SPFolder(SPDocumentLibrary library) => Files = new SPFileCollection(library);

        public SPFileCollection Files { get; private set; }
    }

    public class SPFileCollection
    {
        readonly SPDocumentLibrary library;

        internal SPFileCollection(SPDocumentLibrary library) => this.library = library;

        public SPFile Add(string urlOfFile, byte[] file)
        {
            string url = library.RootUrl + "/" + urlOfFile;
            SPStore.WriteFile(url, file);
            SPListItem item = library.Items.Add();
            item["Title"] = urlOfFile;
            item["FileLeafRef"] = urlOfFile;
            item.Update();
            return new SPFile(url, item);
        }
    }

    public class SPFile
    {
        readonly string url;

        internal SPFile(string url, SPListItem item)
        {
            this.url = url;
            Item = item;
        }

        public SPListItem Item { get; private set; }

        public Stream OpenBinaryStream() => File.OpenRead(SPStore.FilePath(url));
    }

    public class SPFieldCollection
    {
        readonly SPList list;

        internal SPFieldCollection(SPList list) => this.list = list;

        XElement Find(string name) => list.El.Elements("Field")
            .FirstOrDefault(f => (string)f.Attribute("DisplayName") == name || (string)f.Attribute("Name") == name);

        public SPField this[string strDisplayName] => SPField.For(Find(strDisplayName) ?? throw new ArgumentException(strDisplayName));

        public bool ContainsField(string strName) => Find(strName) != null;

        public string Add(string strDisplayName, SPFieldType type, bool bRequired) =>
            Append(new XElement("Field", new XAttribute("Type", type), new XAttribute("Name", strDisplayName),
                new XAttribute("DisplayName", strDisplayName), new XAttribute("Required", bRequired ? "TRUE" : "FALSE")));

        public string Add(SPField field) => Append(new XElement(field.El));

        public string AddFieldAsXml(string strXml, bool addToDefaultView, SPAddFieldOptions op)
        {
            string name = Append(XElement.Parse(strXml));
            if (addToDefaultView)
            {
                list.DefaultView.ViewFields.Add(name);
                list.Update();
            }
            return name;
        }

        string Append(XElement field)
        {
            list.El.Add(field);
            SPStore.Save(list.El);
            return (string)field.Attribute("Name");
        }
    }

    public class SPField
    {
        internal readonly XElement El;

        internal SPField(XElement element) => El = element;

        internal static SPField For(XElement element) =>
            (string)element.Attribute("Type") == "Choice" ? new SPFieldChoice(element) : new SPField(element);

        public string InternalName => (string)El.Attribute("Name");

        public virtual void Update() => SPStore.Save(El);
    }

    public class SPFieldChoice : SPField
    {
        internal SPFieldChoice(XElement element) : base(element) =>
            Choices.AddRange(element.Descendants("CHOICE").Select(c => c.Value).ToArray());

        public StringCollection Choices { get; } = new StringCollection();

        public override void Update()
        {
            El.Elements("CHOICES").Remove();
            El.Add(new XElement("CHOICES", Choices.Cast<string>().Select(c => new XElement("CHOICE", c))));
            base.Update();
        }
    }

    public class SPFieldUrlValue
    {
        /// <summary>Reads the stored form "url, description".</summary>
        public SPFieldUrlValue(string fieldValue)
        {
            int comma = fieldValue.IndexOf(", ", StringComparison.Ordinal);
            Url = comma < 0 ? fieldValue : fieldValue.Substring(0, comma);
            Description = comma < 0 ? "" : fieldValue.Substring(comma + 2);
        }

        public string Url { get; private set; }

        public string Description { get; private set; }
    }

    public class SPView
    {
        readonly XElement El;

        internal SPView(XElement element) => El = element;

        public SPViewFieldCollection ViewFields => new SPViewFieldCollection(El.Element("ViewFields"));

        public string Query
        {
            get => string.Concat(El.Element("Query").Nodes());
            set => El.Element("Query").ReplaceNodes(XElement.Parse("<Query>" + value + "</Query>").Nodes());
        }

        public void Update() => SPStore.Save(El);
    }

    public class SPViewFieldCollection
    {
        readonly XElement El;

        internal SPViewFieldCollection(XElement element) => El = element;

        IEnumerable<XElement> Refs(string name) => El.Elements("FieldRef").Where(f => (string)f.Attribute("Name") == name);

        public void Add(string strField) => El.Add(new XElement("FieldRef", new XAttribute("Name", strField)));

        public bool Exists(string strField) => Refs(strField).Any();

        public void Delete(string strField) => Refs(strField).Remove();
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public class SPListItemCollection : List<SPListItem>
    {
        readonly SPList list;

        internal SPListItemCollection(SPList list, IEnumerable<SPListItem> items) : base(items) => this.list = list;

        public SPListItem Add() => new SPListItem(list, new XElement("Item"));

        public SPListItem GetItemById(int id) => this.FirstOrDefault(i => i.ID == id) ?? throw new ArgumentException("Item does not exist: " + id);
    }

    public class SPListItem
    {
        readonly SPList list;
        readonly XElement El;

        internal SPListItem(SPList list, XElement element)
        {
            this.list = list;
            El = element;
        }

        public int ID => (int?)El.Attribute("ID") ?? 0;

        IEnumerable<XElement> Values(string name) => El.Elements("Value").Where(v => (string)v.Attribute("Name") == name);

        /// <summary>
        /// Values are stored and returned as strings (ID excepted), and any field name is accepted.
        /// SharePoint returns typed values and throws ArgumentException for a field the list lacks.
        /// </summary>
        public object this[string fieldName]
        {
            get => fieldName == "ID" ? (object)ID : Values(fieldName).Select(v => v.Value).FirstOrDefault();
            set
            {
                Values(fieldName).Remove();
                if (value != null)
                    El.Add(new XElement("Value", new XAttribute("Name", fieldName), Convert.ToString(value)));
            }
        }

        /// <summary>Files of the folder that mirrors the attachments' URL.</summary>
        public SPAttachmentCollection Attachments => new SPAttachmentCollection(list.RootUrl + "/Attachments/" + ID + "/");

        /// <summary>A new item's first Update calls the ItemAdded receivers registered on its list's template.</summary>
        public void Update()
        {
            bool added = El.Parent == null;
            if (added)
            {
                El.SetAttributeValue("ID", SPStore.NextId(list.El, "Item"));
                this["Created"] = DateTime.UtcNow.ToString("o");
                this["Author"] = SPContext.UserName;
                list.El.Add(El);
            }
            SPStore.Save(list.El);
            if (!added)
                return;
            // Receivers are matched by list template rather than registered per list, and they run
            // synchronously inside Update, whereas SharePoint runs ItemAdded asynchronously by
            // default.
            foreach (XElement receiver in list.Web.El.Elements("Receiver").Where(r => (string)r.Attribute("Type") == "ItemAdded"
                && (string)r.Attribute("ListTemplateId") == (string)list.El.Attribute("Template")).ToList())
            {
                var handler = (SPItemEventReceiver)Activator.CreateInstance((string)receiver.Attribute("Assembly"), (string)receiver.Attribute("Class")).Unwrap();
                handler.ItemAdded(new SPItemEventProperties(list, this));
            }
        }

        public void SystemUpdate() => Update();
    }

    public class SPAttachmentCollection : List<string>
    {
        internal SPAttachmentCollection(string urlPrefix)
        {
            UrlPrefix = urlPrefix;
            string folder = SPStore.FilePath(urlPrefix);
            if (Directory.Exists(folder))
                AddRange(Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        }

        public string UrlPrefix { get; private set; }
    }
}
