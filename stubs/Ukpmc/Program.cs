// Stand-in for the UKPMC OpenSearch service: a small HTTP server on 127.0.0.1 (port from its argument),
// reached through the site's proxy setting. It answers the query and page parameters of
// http://ukpmc.ac.uk/search/ with OpenSearch RSS computed from the articles of a small XML file, whose
// path comes from the UKPMC_ARTICLES_FILE setting (environment variable).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace Ukpmc
{
    static class Program
    {
        const int ItemsPerPage = 10;
        static readonly XNamespace OpenSearch = "http://a9.com/-/spec/opensearch/1.1/";

        static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(e);
                    }
                }
            }
        }

        static void Serve(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            string target = reader.ReadLine().Split(' ')[1];
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            var query = HttpUtility.ParseQueryString(new Uri(new Uri("http://ukpmc.ac.uk/"), target).Query);
            byte[] body = Encoding.UTF8.GetBytes(Search(query["query"] ?? "", int.Parse(query["page"] ?? "1")).ToString());
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: application/rss+xml; charset=utf-8\r\nContent-Length: "
                + body.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
        }

        /// <summary>The articles whose title or abstract hold all the query's words, that page of them.</summary>
        static XDocument Search(string text, int page)
        {
            string[] words = text.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var matches = XDocument.Load(Environment.GetEnvironmentVariable("UKPMC_ARTICLES_FILE")).Root.Elements("Article")
                .Where(a => words.All(((string)a.Element("Title") + " " + (string)a.Element("Abstract")).ToLowerInvariant().Contains)).ToList();
            return new XDocument(new XElement("rss", new XAttribute("version", "2.0"), new XAttribute(XNamespace.Xmlns + "opensearch", OpenSearch),
                new XElement("channel",
                    new XElement("title", "UKPMC search: " + text),
                    new XElement(OpenSearch + "totalResults", matches.Count),
                    new XElement(OpenSearch + "startIndex", (page - 1) * ItemsPerPage + 1),
                    new XElement(OpenSearch + "itemsPerPage", ItemsPerPage),
                    matches.Skip((page - 1) * ItemsPerPage).Take(ItemsPerPage).Select(a => new XElement("item",
                        new XElement("title", (string)a.Element("Title")),
                        new XElement("link", "http://ukpmc.ac.uk/abstract/MED/" + (string)a.Attribute("Id")),
                        new XElement("description", (string)a.Element("Abstract")),
                        new XElement("author", (string)a.Element("Authors")))))));
        }
    }
}
