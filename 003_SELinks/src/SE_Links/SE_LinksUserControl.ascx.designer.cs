using System.Web.UI;
using System.Web.UI.WebControls;

namespace SELinks.SE_Links
{
    public partial class SE_LinksUserControl
    {
        protected UpdatePanel pnlSiteLink;
        protected TreeView tvMyLinks;
        protected Label lblMessage;
        protected HyperLink hlkAddLink;
        protected HyperLink hlkManageLink;
    }
}
