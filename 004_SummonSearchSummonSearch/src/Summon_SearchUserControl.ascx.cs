/*
 * Points the frame1 element's src attribute at a fixed external address on every page load, so the
 * rendered page embeds that site.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SummonSearch.Summon_Search
{
	public class Summon_SearchUserControl : UserControl
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl frame1;

		protected void Page_Load(object sender, EventArgs e)
		{
			frame1.Attributes.Add("src", "http://library.summon.example");
		}
	}
}
