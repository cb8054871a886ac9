/*
 * Hosts the disclaimer user control inside a web part: when child controls are built, the control
 * is loaded from the .ascx path and added as its only child.
 */
namespace Disclaimer.Disclaimer
{
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls.WebParts;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.WebPartPages;

    public partial class Disclaimer : System.Web.UI.WebControls.WebParts.WebPart
    {
       protected override void CreateChildControls()
        {
            System.Web.UI.Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
