/*
 * Renders a user control, loaded from a fixed template path, as the web part's only child control.
 */
using System.Web.UI;
using System.ComponentModel;
using System.Web.UI.WebControls.WebParts;

namespace SummonSearch.Summon_Search
{
		[ToolboxItem(false)]
	public class Summon_Search : WebPart
	{
		// The path to the UserControl file
		const string _ascxPath = @"~/_CONTROLTEMPLATES/SummonSearch/Summon Search/Summon SearchUserControl.ascx";

		protected override void CreateChildControls()
		{
			// The leading tilde makes the path resolve against the application root.
			Control control = Page.LoadControl(_ascxPath);
			Controls.Add(control);
		}
	}
}
