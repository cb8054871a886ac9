// Stand-in for SharePoint's content database: one plain XML content file, whose path comes from the
// SP_CONTENT_FILE setting (environment variable). It is read when used and read again when it changed
// on disk; attachments and uploaded files live in the folder "<content file>.files", mirroring their URLs.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    internal static class SPStore
    {
        static readonly object sync = new object();
        static XDocument doc;
        static DateTime stamp;

        internal static string FileName
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("SP_CONTENT_FILE") ?? "content.xml"); }
        }

        internal static XElement Farm
        {
            get
            {
                lock (sync)
                {
                    DateTime now = File.GetLastWriteTimeUtc(FileName);
                    if (doc == null || now != stamp)
                    {
                        doc = XDocument.Load(FileName);
                        stamp = now;
                    }
                    return doc.Root;
                }
            }
        }

        /// <summary>Writes the document that holds the element, as SharePoint persists a change.</summary>
        internal static void Save(XElement element)
        {
            lock (sync)
            {
                doc = element.Document;
                string temp = FileName + ".tmp";
                doc.Save(temp);
                File.Replace(temp, FileName, null);
                stamp = File.GetLastWriteTimeUtc(FileName);
            }
        }

        /// <summary>The unescaped path of a server-relative or absolute URL.</summary>
        internal static string PathOf(string url)
        {
            return Uri.UnescapeDataString(new Uri(new Uri("http://host/"), url).AbsolutePath);
        }

        /// <summary>The local file behind a server-relative or absolute URL.</summary>
        internal static string FilePath(string url)
        {
            return Path.Combine(FileName + ".files", PathOf(url).TrimStart('/'));
        }

        internal static void WriteFile(string url, byte[] content)
        {
            string path = FilePath(url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
        }

        internal static string SitePath(XElement site)
        {
            return site.Attribute("Path").Value.TrimEnd('/');
        }

        /// <summary>The site collection whose path is the longest prefix of the URL's path.</summary>
        internal static XElement SiteFor(string url)
        {
            string path = PathOf(url).TrimEnd('/') + "/";
            return Farm.Elements("Site")
                .Where(s => path.StartsWith(SitePath(s) + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(s => SitePath(s).Length).First();
        }

        internal static int NextId(XElement parent, string name)
        {
            return parent.Elements(name).Select(e => (int)e.Attribute("ID")).DefaultIfEmpty(0).Max() + 1;
        }
    }
}
