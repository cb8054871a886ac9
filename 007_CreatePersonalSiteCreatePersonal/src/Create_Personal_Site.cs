using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;

namespace CreatePersonalSite.Create_Personal_Site
{
    [ToolboxItemAttribute(false)]
    public class Create_Personal_Site : WebPart
    {
        // Visual Studio might automatically update this path when you change the Visual Web Part project item.
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/CreatePersonalSite/Create Personal Site/Create Personal SiteUserControl.ascx";

        /// <summary>
        /// Create all your controls here for rendering.
        /// Try to avoid using the RenderWebPart() method.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The control is loaded at run time from the path above; if the deployed .ascx
            // location changes, loading fails here.
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
