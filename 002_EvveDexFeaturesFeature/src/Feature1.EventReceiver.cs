using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;

namespace EvveDex.Features.Feature
{
    //help: http://msdn.microsoft.com/en-us/library/ms460132.aspx
    /// <summary>
    /// This class handles the event raised after feature activation.
    /// </summary>
    /// <remarks>
    /// The GUID attached to this class may be used during packaging and should not be modified.
    /// </remarks>
    [Guid("6ef8416d-5b61-453a-b3f0-0e3b1683b897")]

    public class FeatureEventReceiver: SPFeatureReceiver
    {
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            // The cast assumes a web-scoped feature; any other scope throws InvalidCastException.
            SPWeb web = (SPWeb)properties.Feature.Parent;
            // Both the standard and custom master URLs are set to the same file so system pages
            // and publishing pages share one layout; the file is in the master page gallery of the
            // web's site collection.
            string masterUrl = web.Site.ServerRelativeUrl.TrimEnd('/') + "/_catalogs/masterpage/LorretraMaster.master";
            web.MasterUrl = masterUrl;
            web.CustomMasterUrl = masterUrl;
            // Without Update the property changes are never persisted.
            web.Update();
        }
    }
}
