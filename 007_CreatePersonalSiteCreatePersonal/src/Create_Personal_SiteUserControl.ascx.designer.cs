namespace CreatePersonalSite.Create_Personal_Site
{
    public partial class Create_Personal_SiteUserControl
    {
        protected global::System.Web.UI.WebControls.Label lblMsg;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl dvCreateSite;

        protected global::System.Web.UI.WebControls.ImageButton imgBtnCreateSite;
    }
}
