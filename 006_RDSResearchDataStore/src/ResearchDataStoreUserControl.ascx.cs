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
        private string[] arryUrlCurrent;
        protected HyperLink hlkUrl;
        protected void Page_Load(object sender, EventArgs e)
        {
            GetProjectUsers();
        }

        public void GetProjectUsers()
        {

            string strPeopleCollection = string.Empty;
            string strDomainName = string.Empty;
            string strUserAccount = string.Empty;
            try
            {

                SPWeb currentWeb = SPContext.Current.Web;
                strUserAccount = currentWeb.CurrentUser.LoginName.ToString();
                if (strUserAccount.ToString().Contains("|"))
                {
                    strDomainName = strUserAccount.ToString().Substring(strUserAccount.LastIndexOf('|'));
                    strUserAccount = strDomainName.Trim('|').Trim().ToString();
                }
                if (strUserAccount.ToString().Contains(@"\")) //ad users
                {
                    strDomainName = strUserAccount.ToString().Substring(strUserAccount.LastIndexOf('\\'));
                    strUserAccount = strDomainName.Trim('\\').ToString();
                }

                StringBuilder sb = new StringBuilder();
                var strSiteFolderUrl = string.Empty;
                var currentWebApp = SPContext.Current.Site.WebApplication;
                var strMachineName = System.Environment.MachineName;
                SPSite site = SPContext.Current.Site;
                string strCurrentSiteColUrl = site.Url;
                arryUrlCurrent = strCurrentSiteColUrl.Split('/');
                // Segments from index 4 on are joined with no separator, so "sites/a/b" gives
                // "ab". A root site collection has fewer than five parts and yields an empty
                // string.
                for (int i = 4; i < arryUrlCurrent.Length; i++)
                {
                    sb.Append(arryUrlCurrent[i].ToString());
                }
                strSiteFolderUrl = sb.Length > 0 ? sb.ToString().Substring(1, sb.Length - 1) : string.Empty;
                // The folder path depends on the name of the server that renders the page, so each
                // server points at its own folder. The displayed text uses backslashes and the
                // link uses forward slashes.
                hlkUrl.Text = @"\\rdprojects.example\projects\" + strMachineName + @"\" + sb;
                hlkUrl.NavigateUrl = @"//rdprojects.example/projects/" + strMachineName + @"/" + sb;



            }
            catch
            {

            }

        }





    }
}
