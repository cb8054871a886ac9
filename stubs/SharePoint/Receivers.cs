// Stand-in for SharePoint's feature and list item event receivers.
using System;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// Receiver bases whose virtual methods do nothing, and property bags; SPItemEventProperties
    /// copies its values from the list, web and site.
    /// </summary>
    public abstract class SPFeatureReceiver
    {
        public virtual void FeatureActivated(SPFeatureReceiverProperties properties) { }
    }

    public class SPFeatureReceiverProperties
    {
        public SPFeature Feature { get; set; }
    }

    public class SPItemEventReceiver
    {
        public virtual void ItemAdded(SPItemEventProperties properties) { }
    }

    public class SPItemEventProperties
    {
        internal SPItemEventProperties(SPList list, SPListItem item)
        {
            ListTitle = list.Title;
            ListItem = item;
            SiteId = list.Web.Site.ID;
            RelativeWebUrl = SPStore.SitePath(list.Web.El) + "/";
        }

        public string ListTitle { get; private set; }

        public SPListItem ListItem { get; private set; }

        public Guid SiteId { get; private set; }

        public string RelativeWebUrl { get; private set; }
    }
}

// Namespaces that the parts only import.
namespace Microsoft.SharePoint.Security
{
    internal static class NamespaceDoc { }
}

namespace Microsoft.SharePoint.Workflow
{
    internal static class NamespaceDoc { }
}
