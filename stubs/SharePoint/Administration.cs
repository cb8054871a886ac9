// Stand-in for SharePoint's web application and its site collections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplication
    {
        readonly XElement farm;

        internal SPWebApplication(XElement farm) => this.farm = farm;

        public SPSiteCollection Sites => new SPSiteCollection(farm);
    }

    public class SPSiteCollection : List<SPSite>
    {
        readonly XElement farm;

        internal SPSiteCollection(XElement farm) : base(farm.Elements("Site").Select(s => new SPSite(s))) => this.farm = farm;

        /// <summary>The site collections' paths, without the leading slash.</summary>
        public string[] Names => this.Select(s => SPStore.SitePath(s.El).TrimStart('/')).ToArray();

        /// <summary>Throws when a site collection is already at the URL's path, in any letter case.</summary>
        public SPSite Add(string siteUrl, string title, string description, uint nLCID, string webTemplate,
            string ownerLogin, string ownerName, string ownerEmail)
        {
            string path = SPStore.PathOf(siteUrl);
            if (this.Any(s => string.Equals(SPStore.SitePath(s.El), path.TrimEnd('/'), StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException("Another site already exists at " + siteUrl);
            var site = new XElement("Site", new XAttribute("ID", Guid.NewGuid()),
                new XAttribute("Path", path),
                new XAttribute("Title", title), new XAttribute("Owner", ownerLogin));
            farm.Add(site);
            SPStore.Save(farm);
            return new SPSite(site);
        }
    }
}
