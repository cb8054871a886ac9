// Stand-in for SharePoint's request context, site collections and webs. The stand-in holds only root
// webs, so a site collection and its root web share one <Site> element of the content file.
using System;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// The context, site and web work on one Site element of the content file through SPStore. The
    /// web is always the site's root web, so both share that element, and Update or the adding
    /// methods save it.
    /// </summary>
    public class SPContext
    {
        readonly string url;

        SPContext(string url) => this.url = url;

        /// <summary>From the request; in a WCF call, where Mono leaves HttpContext.Current null, from the operation's URI.</summary>
        public static SPContext Current =>
            HttpContext.Current != null ? new SPContext(HttpContext.Current.Request.RawUrl)
            : OperationContext.Current != null ? new SPContext(OperationContext.Current.IncomingMessageHeaders.To.AbsolutePath)
            : null;

        public SPSite Site => new SPSite(SPStore.SiteFor(url));

        public SPWeb Web => Site.RootWeb;

        internal static string UserName =>
            HttpContext.Current?.User != null ? HttpContext.Current.User.Identity.Name : @"SHAREPOINT\system";
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        /// <summary>
        /// The delegate runs as the current user; SharePoint runs it as the application pool
        /// account.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode) => secureCode();
    }

    public class SPServiceContext
    {
        public static SPServiceContext GetContext(SPSite site) => new SPServiceContext();
    }

    public class SPSite : IDisposable
    {
        internal readonly XElement El;

        internal SPSite(XElement element) => El = element;

        public SPSite(string requestUrl) : this(SPStore.SiteFor(requestUrl)) { }

        public SPSite(Guid id) : this(SPStore.Farm.Elements("Site").First(s => (Guid)s.Attribute("ID") == id)) { }

        public Guid ID => (Guid)El.Attribute("ID");

        public string Url => ((string)El.Parent.Attribute("Url")).TrimEnd('/') + SPStore.SitePath(El);

        public string ServerRelativeUrl => "/" + SPStore.SitePath(El).TrimStart('/');

        public bool AllowUnsafeUpdates { get; set; }

        public SPWeb RootWeb => new SPWeb(this);

        public SPWeb[] AllWebs => new[] { RootWeb };

        public Administration.SPWebApplication WebApplication => new Administration.SPWebApplication(El.Parent);

        public SPUser Owner => new SPUser((string)El.Attribute("Owner"));

        public SPWeb OpenWeb() => RootWeb;

        /// <summary>
        /// The URL is ignored and the root web returned, where SharePoint opens the web at that
        /// URL.
        /// </summary>
        public SPWeb OpenWeb(string strUrl) => RootWeb;

        public SPList GetCatalog(SPListTemplateType typeCatalog)
        {
            if (!RootWeb.Lists.Any(l => (int)l.El.Attribute("Template") == (int)typeCatalog))
                RootWeb.Lists.Add("Solution Gallery", "", typeCatalog);
            return RootWeb.Lists.First(l => (int)l.El.Attribute("Template") == (int)typeCatalog);
        }

        public SPUserSolutionCollection Solutions => new SPUserSolutionCollection(El);

        /// <summary>The stand-in can't open solution packages, so a solution brings no feature definitions.</summary>
        public SPFeatureDefinitionCollection FeatureDefinitions => new SPFeatureDefinitionCollection();

        public SPFeatureCollection Features => new SPFeatureCollection(El);

        public void Dispose() { }
    }

    public class SPWeb : IDisposable
    {
        internal readonly XElement El;

        internal SPWeb(SPSite site)
        {
            Site = site;
            El = site.El;
        }

        public SPSite Site { get; private set; }

        public string Url => Site.Url;

        public string Name => "";

        public bool AllowUnsafeUpdates { get; set; }

        public string MasterUrl
        {
            get => (string)El.Attribute("MasterUrl");
            set => El.SetAttributeValue("MasterUrl", value);
        }

        public string CustomMasterUrl
        {
            get => (string)El.Attribute("CustomMasterUrl");
            set => El.SetAttributeValue("CustomMasterUrl", value);
        }

        public SPListCollection Lists => new SPListCollection(this);

        public SPUserCollection SiteUsers => new SPUserCollection(El.Elements("User"));

        public SPUser CurrentUser => SiteUsers.FirstOrDefault(u => u.LoginName == SPContext.UserName) ?? new SPUser(SPContext.UserName);

        public SPGroupCollection Groups => new SPGroupCollection(El);

        public SPRoleDefinitionCollection RoleDefinitions => new SPRoleDefinitionCollection();

        public SPRoleAssignmentCollection RoleAssignments => new SPRoleAssignmentCollection(El);

        public void Update() => SPStore.Save(El);

        public SPFile GetFile(string strUrl) => new SPFile(strUrl, null);

        /// <summary>
        /// Any login is added without being looked up, where SharePoint resolves it and throws for
        /// an unknown user.
        /// </summary>
        public SPUser EnsureUser(string logonName)
        {
            if (!SiteUsers.Any(u => u.LoginName == logonName))
            {
                El.Add(new XElement("User", new XAttribute("ID", SPStore.NextId(El, "User")), new XAttribute("LoginName", logonName)));
                SPStore.Save(El);
            }
            return SiteUsers.First(u => u.LoginName == logonName);
        }

        /// <summary>The stand-in can't open solution packages, so they add no web templates.</summary>
        public SPWebTemplateCollection GetAvailableWebTemplates(uint lcid) => new SPWebTemplateCollection();

        public void ApplyWebTemplate(string strWebTemplate)
        {
            El.SetAttributeValue("WebTemplate", strWebTemplate);
            SPStore.Save(El);
        }

        /// <summary>Adds the seed's Owners, Members and Visitors groups, the two owners in Owners.</summary>
        public void CreateDefaultAssociatedGroups(string userLogin, string userLogin2, string groupNameSeed)
        {
            foreach (string kind in new[] { "Owners", "Members", "Visitors" })
            {
                var group = new XElement("Group", new XAttribute("ID", SPStore.NextId(El, "Group")), new XAttribute("Name", groupNameSeed + " " + kind));
                if (kind == "Owners")
                    group.Add(new[] { userLogin, userLogin2 }.Where(l => !string.IsNullOrEmpty(l)).Distinct()
                        .Select(l => new XElement("User", new XAttribute("LoginName", l))));
                El.Add(group);
            }
            SPStore.Save(El);
        }

        public void Close() { }

        public void Dispose() { }
    }
}
