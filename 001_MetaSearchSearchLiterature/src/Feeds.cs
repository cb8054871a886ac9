namespace MetaSearch.Search_Literature
{
    /// <summary>One UKPMC OpenSearch channel (totals) or item (article), as Search_LiteratureUserControl reads it.</summary>
    public class Feeds
    {
        public uint totalrecords { get; set; }

        public uint itemsperpage { get; set; }

        public string title { get; set; }

        public string link { get; set; }

        public string description { get; set; }

        public string author { get; set; }
    }
}
