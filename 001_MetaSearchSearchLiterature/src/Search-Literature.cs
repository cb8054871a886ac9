/*
 * A SharePoint web part whose only child control is the user control it loads from a fixed
 * template path when its child controls are created.
 */
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

namespace MetaSearch.Search_Literature
{
    [ToolboxItemAttribute(false)]
    public class Search_Literature : WebPart
    {
        private const string _ascxPath = @"~/_CONTROLTEMPLATES/MetaSearch/Search-Literature/Search-LiteratureUserControl.ascx";

        protected override void CreateChildControls()
        {
            Control control = Page.LoadControl(_ascxPath);
            Controls.Add(control);
        }
    }
}
