/*
 * Shows disclaimer text from .txt attachments on item 1 of the Disclaimer list. Each load first
 * makes sure the list exists and stays off Quick Launch. It then HTML-encodes each text
 * attachment, turns CRLF into line breaks and appends the result into one div, while other
 * extensions set a label message.
 */
namespace Disclaimer.Disclaimer
{
    using System;
    using System.Runtime.InteropServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using System.IO;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.WebControls;

    public partial class DisclaimerUserControl : UserControl
    {
        /// <summary>
        /// Built up across all .txt attachments and reset to empty on each load before the loop.
        /// </summary>
        string AllFileContent;
        /// <summary>
        /// List title used for both lookup and creation; ListExists matches titles
        /// case-sensitively.
        /// </summary>
        String strList = "Disclaimer";

        /// <summary>
        /// Implemented to Display disclaimer page content 
        /// </summary> 
        protected void Page_Load(object sender, EventArgs e)
        {
            // Any exception, such as a missing item 1, is caught and ignored, so the div and label
            // keep whatever they held.
            try
            {
                AddList(); //To make sure list exist, otherwise create list
                SPSite site = SPContext.Current.Site;
                using (SPWeb web = site.OpenWeb())
                {
                    SPList sList = web.Lists[strList];
                    SPListItem item = sList.GetItemById(1);
                    AllFileContent = string.Empty;
                    foreach (string attachmentName in item.Attachments)
                    {                   
                        // UrlPrefix is the attachments folder URL, so joining it with the file
                        // name gives a path GetFile resolves in this web.
                        string attachmentPath = item.Attachments.UrlPrefix + attachmentName;
                        string extension = Path.GetExtension(attachmentName);
                        // Lowercasing first means notes.TXT counts as text, while terms.pdf takes
                        // the else branch.
                        if (extension.ToLower() == ".txt")
                        {
                            SPFile file = web.GetFile(attachmentPath);
                            Stream stream = file.OpenBinaryStream();
                            StreamReader reader = new StreamReader(stream);
                            string fileContent = reader.ReadToEnd();
                            reader.Close();

                            //To Read carriage return from Txt file
                            AllFileContent += HttpUtility.HtmlEncode(fileContent).Replace("\r\n", "<br/>");
                            //Assigned to require div to display on document preview 
                            divPageContent.InnerHtml = AllFileContent;
                        }
                        else
                        {
                            lblResults.Text = "Invalid file extension, Please select .txt file."; //If user delete .txt file on SharePoint list
                        }
                    }
                }
            }
            catch 
            {
            }
        }
        /// <summary>Function to create list.</summary>
        private void AddList()
        {
            // Any exception in these steps sets the privileges message and skips the remaining
            // ones.
            try
            {
                bool listExists;
                SPWeb oWeb = global::Disclaimer.Layouts.Disclaimer.SharepointManager.GetCurrentWeb();
                listExists = global::Disclaimer.Layouts.Disclaimer.SharepointManager.ListExists(oWeb, strList);
                // GetCurrentWeb opens a fresh web, so it is closed here once the title check is
                // done.
                oWeb.Close();
                if (!listExists)
                {
                    global::Disclaimer.Layouts.Disclaimer.SharepointManager.CreateNewList(strList, strList, SPListTemplateType.GenericList);
                }
                using (SPSite siteEditList = new SPSite(SPContext.Current.Web.Url))
                {
                    using (SPWeb webList = siteEditList.OpenWeb())
                    {
                        // Allows the Quick Launch change to be saved during a page load, which
                        // carries no form digest.
                        webList.AllowUnsafeUpdates = true;
                        SPList sList = webList.Lists[strList];
                        sList.OnQuickLaunch = false;
                        sList.Update();
                    }
                }
            }
            catch (Exception)
            {
                lblResults.Text = "You don't have sufficient priviledges to manage list";
            }
        }
    }
}
