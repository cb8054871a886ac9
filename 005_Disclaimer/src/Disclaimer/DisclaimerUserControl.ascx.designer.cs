namespace Disclaimer.Disclaimer
{
    public partial class DisclaimerUserControl
    {
        protected global::System.Web.UI.WebControls.Label lblResults;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divPageContent;
    }
}
