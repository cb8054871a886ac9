/*
 * Renders the Site Links list as a tree of links grouped by their Group value, with hyperlinks to
 * add and manage items. On the first request it makes sure the list exists with its fields and
 * points the two hyperlinks at the list's forms. It then reads every item, newest first, into a
 * DataTable and turns that table into parent nodes per group with child links. Postbacks skip all
 * of this, and most failures are swallowed, leaving an empty or partial tree.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;

namespace SELinks.SE_Links
{
    public partial class SE_LinksUserControl : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

          
            // Order matters: the list is created before anything reads it, so the hyperlink setup
            // and Getlinks find Site Links even on a new site.
            if (!Page.IsPostBack)
            {
                CreateMyLinkList();
                GetAddAndManageLink();
                PopulateTreeViewControlLink();

                
            }

           
        }
        /// <summary>
        /// Ensures Site Links exists and, when it lacks a Group field, sets it up with a required
        /// dropdown Group field, a required URL field and a default view showing Title, URL,
        /// Created By and Created. A list that already has Group is left as it is, so repeated
        /// loads redo no schema work.
        /// </summary>
        private void CreateMyLinkList()
        {
            try
            {

                bool linksListExists;
                SPWeb web = SharepointManager.GetCurrentWeb();
                linksListExists = SharepointManager.ListExists(web, "Site Links");
                if (!linksListExists)
                {
                  

                    SharepointManager.CreateNewList("Site Links", "Site Links List", SPListTemplateType.GenericList);


                }
                web.Close();
                // A new site and web are opened here because the web used above has already been
                // closed.
                using (SPSite site = new SPSite(SPContext.Current.Web.Url))
                {
                    using (SPWeb thisweb = site.OpenWeb())
                    {
                        thisweb.AllowUnsafeUpdates = true;
                        SPList linksList = thisweb.Lists["Site Links"];
                        linksList.OnQuickLaunch = true;
                        bool groupFieldExists = linksList.Fields.ContainsField("Group");
                        if (linksList != null && !groupFieldExists)
                        {

                            //Add a new Field as XML
                            string strSPfieldChoice = "<Field Type='Choice' DisplayName='Group' Name='Group' Format='Dropdown' Required='TRUE' FillInChoice='TRUE'><CHOICES>" +
                                                  "<CHOICE>General Resources</CHOICE><CHOICE>Research Services</CHOICE></CHOICES>" +
                                                  "<Default>General Resources</Default>" + "</Field>";
                            // FillInChoice lets users type a new group, which the item event
                            // receiver then adds to the choices; the true argument also adds the
                            // field to the default view.
                            linksList.Fields.AddFieldAsXml(strSPfieldChoice, true, SPAddFieldOptions.Default);

                            // The third argument makes URL required, so every item carries a link
                            // value for Getlinks to parse.
                            linksList.Fields.Add("URL", SPFieldType.URL, true);
                            linksList.Update();
                            //Modify the default view
                            SPView thisView = linksList.DefaultView;

                            thisView.ViewFields.Add("Title");
                            thisView.ViewFields.Add("URL");
                            thisView.ViewFields.Add("Created By");
                            thisView.ViewFields.Add("Created");

                            //Delete the LinkTitle field from the view, otherwise the Title will show up twice
                            if (thisView.ViewFields.Exists("LinkTitle"))
                            {
                                thisView.ViewFields.Delete("LinkTitle");
                            }

                            thisView.Update();
                        }
                    }
                }

                
            }
            catch (Exception)
            {}
           
        }


        /// <summary>
        /// Reads every Site Links item, newest first by Created, into a table of string columns Id,
        /// Group, Title, LinkUrl and LinkUrlDesc. The columns are added before any row, so an empty
        /// list still yields the schema, and the message label is set instead. Any exception is
        /// swallowed and the table comes back with the rows added before it.
        /// </summary>
        private DataTable Getlinks()
        {
            
            DataTable newdt = new DataTable();
            try
            {
                using (SPSite sitecoll = new SPSite(SPContext.Current.Web.Url))
                {
                    using (SPWeb web = sitecoll.OpenWeb())
                    {
                        SPList linksList = web.Lists["Site Links"];
                        SPListItemCollection listitems;
                    
                        SPQuery query = new SPQuery();
                        query.Query = "<OrderBy><FieldRef Name=\"Created\" Ascending=\"FALSE\"></FieldRef></OrderBy>";
                        listitems = linksList.GetItems(query);
                        newdt.Columns.Add("Id", typeof(String));
                        newdt.Columns.Add("Group", typeof(String));
                        newdt.Columns.Add("Title", typeof(String));
                        newdt.Columns.Add("LinkUrl", typeof(String));
                        newdt.Columns.Add("LinkUrlDesc", typeof(String));
                        if (listitems.Count > 0)
                        {
                            for (int i = 0; i < listitems.Count; i++)
                            {
                                SPListItem listitem = listitems[i];
                                DataRow dr = newdt.NewRow();
                                dr["Id"] = listitem["ID"].ToString();
                                dr["Title"] = listitem["Title"].ToString();
                                dr["Group"] = listitem["Group"].ToString();
                                // The stored URL value holds the address and its description
                                // separated by a comma; SPFieldUrlValue splits the two.
                                SPFieldUrlValue links = new SPFieldUrlValue(listitem["URL"].ToString());
                                dr["LinkUrl"] = links.Url;
                                
                                //The description may sometimes be empty...just using Links.Url in that case
                                if (links.Description == "")
                                    dr["LinkUrlDesc"] = links.Url;
                                else
                                    dr["LinkUrlDesc"] = links.Description;
                                

                                newdt.Rows.Add(dr);

                            }
                        }
                        else
                        {
                            lblMessage.Text = "You have not created any links.";
                        }  
                    }
                }
            }
            catch
            { 
            }
            return newdt;
        }
        /// <summary>
        /// Builds one non-selectable parent node per group, in the order groups first appear in the
        /// newest-first table. Each parent holds child nodes that open in a new window. Nothing is
        /// added when the table is empty.
        /// </summary>
        private void PopulateTreeViewControlLink()
        {
            DataTable dt = Getlinks();
           

            if (dt.Rows.Count > 0)
            {
                try
                {
                    dt.PrimaryKey = new DataColumn[] { dt.Columns["Id"] };


                    ArrayList groups = new ArrayList();
                    ArrayList distinctGroups = new ArrayList();

                    // Create categories list
                    String group;
                    foreach (DataRow row in dt.Rows)
                    {
                        // Index 1 is the Group column, given the column order set in Getlinks.
                        group = row.ItemArray[1].ToString();
                        groups.Add(group);
                    }
                    // Remove duplicate categories
                    foreach (object item in groups)
                    {
                        group = (string)item;
                        if (!distinctGroups.Contains(group))
                        {
                            distinctGroups.Add(group);
                        }
                    }

                    //Create tree nodes - categories with links
                    
                    foreach (object item in distinctGroups)
                    {
                        group = (string)item;
                        TreeNode parent = new TreeNode(group);
                        parent.SelectAction = TreeNodeSelectAction.None;
                       
                        tvMyLinks.Nodes.Add(parent);

                        ArrayList distinctRows = new ArrayList();
                        foreach (DataRow row in dt.Rows)
                        {

                            // Rows are matched to the parent ignoring case, so a row with group
                            // "news" also lands under "News".
                            if (row["Group"].ToString().ToLower() == group.ToLower())
                            {
                              

                                    // Title and URL are lowercased and joined into one key, so
                                    // only the first, newest row of a duplicate link is shown;
                                    // "Home" with "/a" and "home" with "/A" share the key
                                    // "home/a".
                                    string titleAndUrl = row["Title"].ToString().ToLower() + row["LinkUrl"].ToString().ToLower();
                                    if (!distinctRows.Contains(titleAndUrl))
                                    {
                                        TreeNode child = new TreeNode(row["Title"].ToString());
                                        child.SelectAction = TreeNodeSelectAction.Select;
                                        string linkUrl = row["LinkUrl"].ToString();
                                        // A link failing the check still appears, but without
                                        // NavigateUrl it posts back when clicked instead of
                                        // navigating.
                                        if (IsNavigableLinkUrl(linkUrl))
                                        {
                                            child.NavigateUrl = linkUrl;
                                        }
                                        child.Target = "_blank";

                                        parent.ChildNodes.Add(child);
                                    }
                                    distinctRows.Add(titleAndUrl);

                              
                            }
                        }


                    }
                }
                catch
                {
                }
            }
            

        }


        /// <summary>
        /// Accepts absolute URIs only with scheme http, https, ftp, file, mailto or news, and
        /// otherwise judges the string as a relative link. Null and empty strings return false.
        /// </summary>
        private static bool IsNavigableLinkUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            Uri uri;
            if (Uri.TryCreate(url.Trim(), UriKind.Absolute, out uri))
            {
                return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps
                    || uri.Scheme == Uri.UriSchemeFtp || uri.Scheme == Uri.UriSchemeFile
                    || uri.Scheme == Uri.UriSchemeMailto || uri.Scheme == Uri.UriSchemeNews;
            }
            // For a string that is not an absolute URI, no colon means a relative path, so
            // "pages/a.aspx" returns true. With a colon, it passes only if a '/', '?' or '#' comes
            // first; "docs/a:b" passes (slash at 4, colon at 6).
            int colon = url.IndexOf(':');
            if (colon < 0)
                return true;
            int separator = url.IndexOfAny(new char[] { '/', '?', '#' });
            return separator >= 0 && separator < colon;
        }

        /// <summary>
        /// Points the add and manage hyperlinks at NewForm.aspx and AllItems.aspx under the current
        /// web's URL. The list lookup throws when Site Links is missing, which is why this runs
        /// after CreateMyLinkList.
        /// </summary>
        protected void GetAddAndManageLink()
        {
           
            //Grab Site Url
            String linkurl;
            String manageLinkURL = string.Empty;

            SPSite site = SPContext.Current.Site;
            SPWeb web = site.OpenWeb();

            SPList linksList = web.Lists["Site Links"];


            
            linkurl = SPContext.Current.Web.Url + "/Lists/Site Links/NewForm.aspx";
            manageLinkURL = SPContext.Current.Web.Url + "/Lists/Site Links/AllItems.aspx";
            web.Dispose();

            //Passing url to HyperLink in control
            hlkAddLink.NavigateUrl = linkurl;
            hlkManageLink.NavigateUrl = manageLinkURL;
           
        }
    }
}
