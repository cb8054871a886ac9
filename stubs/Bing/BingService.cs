// Stand-in for the Bing SOAP API that MetaSearch.searchbing referenced; that service is gone. It searches
// the pages of a small XML file, whose path comes from the BING_PAGES_FILE setting (environment variable),
// for the query's words, honouring Count and Offset; Total counts all the matches.
using System;
using System.Linq;
using System.Xml.Linq;

namespace MetaSearch.searchbing
{
    public enum SourceType { Web }

    public class WebRequest
    {
        public uint Count { get; set; }

        public bool CountSpecified { get; set; }

        public uint Offset { get; set; }

        public bool OffsetSpecified { get; set; }
    }

    public class SearchRequest
    {
        public string AppId { get; set; }

        public SourceType[] Sources { get; set; }

        public string Query { get; set; }

        public WebRequest Web { get; set; }
    }

    public class WebResult
    {
        public string Title { get; set; }

        public string Description { get; set; }

        public string Url { get; set; }

        public string DateTime { get; set; }
    }

    public class WebResponse
    {
        public uint Total { get; set; }

        public WebResult[] Results { get; set; }
    }

    public class SearchResponse
    {
        public WebResponse Web { get; set; }
    }

    public class BingService
    {
        public SearchResponse Search(SearchRequest request)
        {
            string[] words = request.Query.ToLowerInvariant().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var matches = XDocument.Load(Environment.GetEnvironmentVariable("BING_PAGES_FILE")).Root.Elements("Page")
                .Select(p => new WebResult { Title = (string)p.Element("Title"), Description = (string)p.Element("Description"), Url = (string)p.Element("Url"), DateTime = (string)p.Element("DateTime") })
                .Where(r => words.All((r.Title + " " + r.Description).ToLowerInvariant().Contains)).ToList();
            var results = matches.Skip(request.Web.OffsetSpecified ? (int)request.Web.Offset : 0);
            if (request.Web.CountSpecified)
                results = results.Take((int)request.Web.Count);
            return new SearchResponse { Web = new WebResponse { Total = (uint)matches.Count, Results = results.ToArray() } };
        }
    }
}
