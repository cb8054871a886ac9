/*
 * Builds a link to a file share chosen by server and site collection, and shows it on the page's
 * hyperlink at every page load. Page_Load calls ShowResearchDataStoreLink, which reads the current
 * user and site from SPContext, builds the path from the machine name and site URL, and sets the
 * hyperlink's text and target.
 */
using System.Web.UI;
using Microsoft.SharePoint;
using System;
using System.Text;
using RDS.ResearchDataStore;
using System.Web.UI.WebControls;



namespace RDS.ResearchDataStore
{
    public class ResearchDataStoreUserControl : UserControl
    {
        private string[] siteUrlParts;
        protected HyperLink hlkUrl;
        protected void Page_Load(object sender, EventArgs e)
        {
            ShowResearchDataStoreLink();
        }

        public void ShowResearchDataStoreLink()
        {

            string strDomainName = string.Empty;
            string strUserAccount = string.Empty;
            try
            {

                SPWeb currentWeb = SPContext.Current.Web;
                strUserAccount = currentWeb.CurrentUser.LoginName;
                if (strUserAccount.Contains("|"))
                {
                    strDomainName = strUserAccount.Substring(strUserAccount.LastIndexOf('|'));
                    strUserAccount = strDomainName.Trim('|').Trim();
                }
                if (strUserAccount.Contains(@"\")) //ad users
                {
                    strDomainName = strUserAccount.Substring(strUserAccount.LastIndexOf('\\'));
                    strUserAccount = strDomainName.Trim('\\');
                }

                StringBuilder sb = new StringBuilder();
                var strMachineName = System.Environment.MachineName;
                SPSite site = SPContext.Current.Site;
                string strCurrentSiteColUrl = site.Url;
                siteUrlParts = strCurrentSiteColUrl.Split('/');
                for (int i = 4; i < siteUrlParts.Length; i++)
                {
                    sb.Append(siteUrlParts[i]);
                }
                // The shown text uses UNC backslashes, while the target is a scheme-relative URL
                // with forward slashes.
                hlkUrl.Text = @"\\rdprojects.example\projects\" + strMachineName + @"\" + sb;
                hlkUrl.NavigateUrl = @"//rdprojects.example/projects/" + strMachineName + @"/" + sb;



            }
            catch
            {

            }

        }





    }
}
