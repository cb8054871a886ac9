/*
 * SharePoint web part that draws nothing itself: when ASP.NET builds its child controls, it loads
 * the user control at a fixed control-templates path and adds it as its only child.
 */
using System.ComponentModel;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace RDS.ResearchDataStore
{
    /// <summary>
    /// Hides the web part from the designer toolbox.
    /// </summary>
    [ToolboxItemAttribute(false)]
    public class ResearchDataStore : WebPart
    {
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/RDS/ResearchDataStore/ResearchDataStoreUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }

        public enum RdsLinkType
        {
            Internet = 0,
            Intranet = 1,
            FTP = 2
        }
    }
}
