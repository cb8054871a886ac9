/*
 * Checks whether the signed-in user already has a personal site collection under my/personal in
 * the current web application, and creates one when the button is clicked. FindUserInfo derives
 * names from the current identity into shared fields that siteExists, UpdateUserProfile and
 * CreatePersonalSite then read, so it must run first; siteExists calls it each time. On a click
 * with no existing site, the user's profile PersonalSpace is pointed at the new path. Then, under
 * elevated privileges behind a wait page, the site collection is created, a solution package is
 * uploaded and activated, its web template is applied, default groups are made and authenticated
 * users get read access.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.Office.Server.UserProfiles;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace CreatePersonalSite.Create_Personal_Site
{
    public partial class Create_Personal_SiteUserControl : UserControl
    {
        /// <summary>
        /// Filled by FindUserInfo during the current request; ASP.NET builds a new control instance
        /// per request, so nothing here carries over between postbacks.
        /// </summary>
        string siteName, workEmail, fullName, userName, accountName, loginName, siteUrl;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only the first request is checked here; button postbacks repeat the check in
            // imgBtnCreateSite_Click.
            if (!IsPostBack)
            {
                if (siteExists() || fullName == "System Account")
                {
                    // Passing false keeps the response from ending at once, so the rest of the
                    // page lifecycle still runs before the redirect is sent.
                    Response.Redirect(SPContext.Current.Site.Url + "/default.aspx", false);
                }
            }
        }

        protected void imgBtnCreateSite_Click(object sender, ImageClickEventArgs e)
        {
            siteUrl = SPContext.Current.Site.Url + "/default.aspx";
            
            // Checking again on click catches a site created between the page load and the click.
            if (siteExists() || fullName == "System Account")
            {
                Response.Redirect(SPContext.Current.Site.Url + "/default.aspx", false);
            }
            else
            {
                // The profile is updated before the site exists; its redirect passes false, so
                // execution continues into CreatePersonalSite.
                UpdateUserProfile();
                CreatePersonalSite();
            }          
        }

        public bool siteExists()
        {
            bool IsExist = false;

            // Relies on siteName from FindUserInfo: the identity CORP\jane.doe gives siteName
            // jane_doe and personalSite my/personal/jane_doe.
            FindUserInfo(); string personalSite= "my/personal/"+ siteName;
            // Runs the enumeration as the application pool account, so the current user's own
            // rights don't limit which site collections are listed.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                SPWebApplication myWebApp =
                    SPContext.Current.Site.WebApplication;
                SPSiteCollection mySiteCollections = myWebApp.Sites;
                for (int i = 0; i < mySiteCollections.Count; i++)
                {
                    // The match is exact and case-sensitive, so a name differing only in case or
                    // in a leading slash does not count as existing.
                    if (personalSite == mySiteCollections.Names[i].Trim())
                    {
                        IsExist = true;
                    }
                }
            });
            return IsExist;
        }

        public void FindUserInfo()
        {
            // loginName and workEmail come from the SharePoint user; the other three start as the
            // raw identity name and are trimmed below.
            SPWeb spWeb = SPControl.GetContextWeb(Context);
            SPUser spUser = spWeb.CurrentUser;
            loginName = spUser.LoginName;
            userName = Context.User.Identity.Name;
            accountName = Context.User.Identity.Name;
            fullName = Context.User.Identity.Name;
            workEmail = spUser.Email;
            
            // Substring keeps the last pipe and what follows it, then Trim drops the pipe:
            // "i:0#.f|sqlmember|jane" becomes "jane".
            if (userName.Contains("f|sqlmember|"))//for SQL membership providers
            {
                string strUser = userName.Substring(userName.LastIndexOf('|'));
                userName = strUser.Trim('|').Trim();
            }
            // Only pos > 0 strips a domain prefix, so "CORP\jane.doe" becomes "jane.doe" while a
            // name starting with a backslash is left as is.
            int pos = userName.IndexOf("\\");
            if (pos > 0) userName = userName.Substring(pos + 1);
            siteName = userName.Replace(".", "_");
            siteName = siteName.Replace("@", "_");

            // accountName keeps its domain, unlike userName, because it is used for the profile
            // lookup: "i:0#.w|corp\jane" becomes "corp\jane".
            if (accountName.Contains("f|sqlmember|") || accountName.Contains("0#.w|") || accountName.Contains("i:0#.w|"))//for SQL membership providers
            {
                string strUser = accountName.Substring(accountName.LastIndexOf('|'));
                accountName = strUser.Trim('|').Trim();
            }
        }

        public void UpdateUserProfile()
        {
            SPSecurity.CodeToRunElevated elevatedUser = null;
            try
            {
                if (elevatedUser == null)
                {
                    elevatedUser = new SPSecurity.CodeToRunElevated(delegate()
                    {
                        SPWeb spWeb = SPContext.Current.Web;
                        SPUser spUser = spWeb.CurrentUser;
                        // A new SPSite is opened inside the delegate so that it carries the
                        // elevated identity; objects taken from SPContext keep the caller's
                        // rights.
                        using (SPSite mySite = new SPSite(spWeb.Site.Url))
                        {
                            mySite.AllowUnsafeUpdates = true;
                            using (SPWeb myWeb = mySite.RootWeb)
                            {
                                myWeb.AllowUnsafeUpdates = true;

                                SPServiceContext serviceContext = SPServiceContext.GetContext(mySite);
                                UserProfileManager profiles = new Microsoft.Office.Server.UserProfiles.UserProfileManager(serviceContext);
                                // accountName must already be set by FindUserInfo, which the click
                                // handler ensures through siteExists.
                                Microsoft.Office.Server.UserProfiles.UserProfile profile = profiles.GetUserProfile(accountName);
                                // Uses the same path that CreatePersonalSite passes to Sites.Add.
                                profile["PersonalSpace"].Value = "/my/personal/" + siteName;
                                profile.Commit();
                            }
                        }                        
                    });
                }
                SPSecurity.RunWithElevatedPrivileges(elevatedUser);
                Response.Redirect(SPContext.Current.Site.Url + "/default.aspx", false);
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing profile, is only shown in lblMsg; the click
                // handler still goes on to create the site.
                lblMsg.Text = ex.Message;
            }
        }

        protected void CreatePersonalSite()
        {
            SPSecurity.CodeToRunElevated elevatedUser = null;
            // An empty siteName skips creation entirely, so no site collection is added at
            // /my/personal/ itself.
            if (siteName.Length > 0)
            {
                if (elevatedUser == null)
                {
                    elevatedUser = new SPSecurity.CodeToRunElevated(delegate()
                    {
                        // The long operation shows a wait page built from the leading and trailing
                        // HTML until End sends the browser on.
                        SPLongOperation spLongOperation = new SPLongOperation(Page);
                        spLongOperation.LeadingHTML = "<DIV><H3>Creating personal site</H3></DIV>";
                        spLongOperation.TrailingHTML = "<DIV><H5>Please wait while your personal site is setup for the first time and the document libraries and lists are created. This may take a minute or two.</H5></DIV>";
                        spLongOperation.Begin();

                        try
                        {
                            SPWebApplication webApp = SPContext.Current.Site.WebApplication;

                            // The site owner is the user's login name, with userName as the owner's
                            // name; 1033 fixes the locale to English (US).
                            using (SPSite newSite = webApp.Sites.Add("/my/personal/" + siteName, "MySite", null, 1033, null, loginName, userName, workEmail))
                            {
                                SPWeb rootWeb = newSite.RootWeb;
                                
                                // The solution gallery of the new site collection receives the
                                // uploaded package.
                                SPDocumentLibrary library = (SPDocumentLibrary)newSite.GetCatalog(SPListTemplateType.SolutionCatalog);

                                // get the file bytes
                                SPFile file = library.RootFolder.Files.Add("LorreTraMyContentV8.wsp", System.IO.File.ReadAllBytes(Server.MapPath("/_layouts/CreatePersonalSite/LorreTraMyContentV8.wsp")));

                                // add the solution to the site solution store. This will make it availabe for installation
                                // at any site in the site collection.
                                SPUserSolution solution = newSite.Solutions.Add(file.Item.ID);


                                Guid solutionId = solution.SolutionId;

                                //activate the site-scoped features associated with the solution
                                SPFeatureDefinitionCollection features = newSite.FeatureDefinitions;
                                // Only Site-scoped features whose SolutionId matches the uploaded
                                // package are activated here; features of other scopes are not.
                                var featuresToActivate = from SPFeatureDefinition feature in features
                                                         where feature.SolutionId.Equals(solutionId) && feature.Scope == SPFeatureScope.Site
                                                         select feature;

                                foreach (SPFeatureDefinition feature in featuresToActivate)
                                {
                                    // force is false, and the Site definition scope looks the
                                    // feature up among the site collection's own solutions.
                                    newSite.Features.Add(feature.Id, false, SPFeatureDefinitionScope.Site);
                                }

                                //apply the template to the site
                                SPWebTemplateCollection templateCollection = newSite.RootWeb.GetAvailableWebTemplates(1033);
                                // Templates are read for locale 1033, the locale of the new site;
                                // if no title matches, ApplyWebTemplate is skipped.
                                var template = from SPWebTemplate t in templateCollection
                                               where t.Title == "LorreTraMyContentV8"
                                               select t;

                                if (template.FirstOrDefault() != null)
                                {
                                    rootWeb.ApplyWebTemplate(template.FirstOrDefault().Name);
                                }

                                //Add users to groups
                                rootWeb.CreateDefaultAssociatedGroups(loginName, loginName, userName);

                                // Errors inside GrantPermissions are caught there and do not reach
                                // the catch below.
                                GrantPermissions(rootWeb);
                            }

                        }
                        catch (Exception)
                        {
                            // A failure at any step, including after the site collection was
                            // added, sends the user to the error page with this message.
                            lblMsg.Text = "Your personal site has not been created successfully, please contact your RIC administrator.";
                            SPUtility.TransferToErrorPage(lblMsg.Text);
                        }

                        // Reached only on success, as the error page ends the response. End redirects
                        // home itself, which is why the redirect after the elevated call is not reached.
                        spLongOperation.End(SPContext.Current.Site.Url + "/default.aspx", SPRedirectFlags.Default, Context, "");
                    });
                    SPSecurity.RunWithElevatedPrivileges(elevatedUser);
                    Response.Redirect(SPContext.Current.Site.Url + "/default.aspx", false);
                }
            }
        }

        protected void GrantPermissions(SPWeb web)
        {
            try
            {
                // Lets the role assignment be saved during this request without a form digest
                // check.
                web.AllowUnsafeUpdates = true;
                //this is key to know what all authenticated users is called
                SPUser everyone = web.EnsureUser("All Authenticated Users");
                SPRoleDefinition roledefinition = web.RoleDefinitions["Read"];
                SPRoleAssignment roleassignment = new SPRoleAssignment(everyone);
                roleassignment.RoleDefinitionBindings.Add(roledefinition);
                // Grants Read on the new root web to every authenticated user; a second run that
                // fails here is ignored by the catch.
                web.RoleAssignments.Add(roleassignment);
            }
            catch { /* Don't really mind if it errors; it usually just means it already exists. */ }
        }
    }
}
