/*
 * Web part whose only content is the SE Links user control, loaded from the control templates
 * folder and added when child controls are built.
 */
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace SELinks.SE_Links
{
    [ToolboxItemAttribute(false)]
    public class SE_Links : WebPart
    {
        const string _ascxPath = @"~/_CONTROLTEMPLATES/SELinks/SE Links/SE LinksUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
