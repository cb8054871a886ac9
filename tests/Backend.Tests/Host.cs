using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Starts the stand-in host with the README's command (own folder and ports, fresh content) and stops it.</summary>
    public sealed class Host : IDisposable
    {
        public const string Jo = @"0#.w|corp\jo.smith";
        /// <summary>
        /// Walks up from the test binaries' folder until one holds Backend.slnx; if no parent holds
        /// it, the walk reaches a null path and fails.
        /// </summary>
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        /// <summary>
        /// A new GUID per Host keeps its folder and content file apart from any other run.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "backend-host-" + Guid.NewGuid().ToString("N"));

        public Host() => Run("start");

        public string ContentFile => Path.Combine(dir, "content.xml");

        static string FindRoot(string path) => File.Exists(Path.Combine(path, "Backend.slnx")) ? path : FindRoot(Path.GetDirectoryName(path));

        /// <summary>Runs stubs/host/host.sh (start, stop, admin ...) and returns its output.</summary>
        public string Run(params string[] args)
        {
            // Each argument is wrapped in single quotes and each quote inside becomes '\'', so
            // bash sees it as one word; O'Neil becomes 'O'\''Neil'.
            var info = new ProcessStartInfo("bash", "stubs/host/host.sh " + string.Join(" ", args.Select(a => "'" + a.Replace("'", "'\\''") + "'")))
            {
                WorkingDirectory = Root,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            // The ports are fixed, so only one host can run on the machine at a time.
            foreach (var setting in new Dictionary<string, string> { ["HOST_DIR"] = dir, ["SP_CONTENT_FILE"] = ContentFile, ["PORT"] = "8180", ["FCGI_PORT"] = "9180", ["UKPMC_PORT"] = "8191", ["NO_BUILD"] = "1" })
                info.EnvironmentVariables[setting.Key] = setting.Value;
            using (Process process = Process.Start(info))
            {
                // Standard error is drained in the background while standard output is read, so a
                // script that fills either pipe cannot stall waiting on the other.
                string error = process.StandardError.ReadToEndAsync().Result;
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A failing script fails the test, with both outputs as the message.
                Assert.True(process.ExitCode == 0, output + error);
                return output;
            }
        }

        /// <summary>
        /// Absolute URLs, such as those in Location headers, are kept as they are.
        /// </summary>
        public static string Url(string path) => path.StartsWith("http") ? path : "http://127.0.0.1:8180" + path;

        /// <summary>Follows redirects itself, sending the credentials again as a browser does.</summary>
        public string Get(string url, string user = Jo)
        {
            using (var client = new Browser(user))
            {
                string body = client.DownloadString(Url(url));
                // Each Location is fetched again with the same user until a reply has none; there
                // is no limit on the number of hops.
                return client.ResponseHeaders["Location"] == null ? body : Get(client.ResponseHeaders["Location"], user);
            }
        }

        /// <summary>Posts the page's form back as a browser would: its inputs, checked boxes only, with the changes given (null unchecks).</summary>
        public string Post(string url, string page, IDictionary<string, string> changes, string eventTarget = "", string user = Jo)
        {
            var form = new NameValueCollection { ["__EVENTTARGET"] = eventTarget };
            foreach (Match input in Regex.Matches(page, "<input[^>]*>"))
            {
                // Only double-quoted attributes are read, and their values are HTML-decoded.
                var a = Regex.Matches(input.Value, "(\\w+)=\"([^\"]*)\"").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => HttpUtility.HtmlDecode(m.Groups[2].Value));
                // An input is sent when it has a name other than __EVENTTARGET and is neither an
                // image button nor an unchecked checkbox; an input without a value is sent as
                // empty.
                if (a.ContainsKey("name") && a["name"] != "__EVENTTARGET" && !(a.TryGetValue("type", out string type) && (type == "image" || type == "checkbox" && !a.ContainsKey("checked"))))
                    form[a["name"]] = a.TryGetValue("value", out string value) ? value : "";
            }
            foreach (var change in changes)
            {
                // Removing first lets a null value drop the field, while any other value replaces
                // whatever the page held.
                form.Remove(change.Key);
                if (change.Value != null)
                    form[change.Key] = change.Value;
            }
            using (var client = new Browser(user))
                return Encoding.UTF8.GetString(client.UploadValues(Url(url), form));
        }

        /// <summary>
        /// The file is read anew on each call, and Single throws unless exactly one site has that
        /// path.
        /// </summary>
        public XElement Site(string path) => XDocument.Load(ContentFile).Root.Elements("Site").Single(s => (string)s.Attribute("Path") == path);

        /// <summary>
        /// Each item becomes a dictionary from its Value names to their text; two values of one
        /// name make ToDictionary throw.
        /// </summary>
        public static IEnumerable<Dictionary<string, string>> Items(XElement site, string list) =>
            site.Elements("List").Single(l => (string)l.Attribute("Title") == list).Elements("Item")
                .Select(i => i.Elements("Value").ToDictionary(v => (string)v.Attribute("Name"), v => v.Value));

        /// <summary>Adds a site collection to the content file, as the farm's admin would; the host reads the file anew.</summary>
        public void AddSite(string path, string owner, params XElement[] content)
        {
            XDocument doc = XDocument.Load(ContentFile);
            doc.Root.Add(new XElement("Site", new XAttribute("ID", Guid.NewGuid()), new XAttribute("Path", path), new XAttribute("Owner", owner), content));
            doc.Save(ContentFile);
        }

        public void Dispose()
        {
            Run("stop");
            Directory.Delete(dir, true);
        }
    }

    class Browser : WebClient
    {
        public Browser(string user)
        {
            Encoding = Encoding.UTF8;
            Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":pw"));
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = (HttpWebRequest)base.GetWebRequest(address);
            // Redirects are turned off so that Get sees each Location and sends the credentials
            // again.
            request.AllowAutoRedirect = false;
            return request;
        }
    }

    /// <summary>
    /// Binds the "host" collection name to one shared Host instance.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host> { }
}
