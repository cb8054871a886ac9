/*
 * Builds an XML report of the project site collections in the current web application and returns
 * it through the GET operation of IProjectsInfo. It takes the web application from the request's
 * SharePoint context, then runs the whole scan under elevated privileges. Each site collection
 * whose URL contains "/projects/" becomes a Project element holding its name, its owner and three
 * lists of users. Those lists come from the groups of the root web, sorted by whether a group name
 * contains Owners, Members or Visitors. The root element is attached only after the loop, and
 * every site is disposed as the loop goes on.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Activation;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Client.Services;
using Microsoft.SharePoint.WebPartPages;
using System.Xml;
namespace SiteProjectsInfo
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    [BasicHttpBindingServiceMetadataExchangeEndpointAttribute]
    public class ProjectsInfo :  IProjectsInfo
    {
        public XmlElement GetProjectSiteDetails()
        {
            // Get the current SPWebApplication object.
            SPWebApplication webApp = SPContext.Current.Site.WebApplication;
            // These are scratch strings reused on every pass through the loops; they hold no value
            // that survives from one site to the next.
            string projectName = string.Empty;
            string creator = string.Empty;
            string owner = string.Empty;
            string contributor = string.Empty;
            string visitor = string.Empty;
            
            // Get all site collections in the web application.
            SPSiteCollection siteCollections = webApp.Sites;
            
            // Instantiate a new XmlDocument instance.
            XmlDocument XD = new XmlDocument();

            // Wrap your SPSite and SPWeb instantiations code in SPSecurity.RunWithElevatedPrivileges.
            SPSecurity.RunWithElevatedPrivileges(delegate ()
            {  
                // Create the main Projects element
                XmlElement projectsNode = XD.CreateElement("Projects");

                // Loop through each site collection and view its URL.
                foreach (SPSite siteCol in siteCollections)
                {
                    if (siteCol.Url.IndexOf("/projects/") >1)
                    {
                   //Create the child node Project element. 
                        XmlElement projectNode = XD.CreateElement("Project");
                        projectsNode.AppendChild(projectNode);
                        XmlElement projectNameNode = XD.CreateElement("ProjectName");
                        projectName = siteCol.Url;
                        // The offset 10 is the length of "/projects/", so that URL gives the name
                        // "alpha"; any deeper path segments stay in the name.
                        projectName = projectName.Substring(siteCol.Url.IndexOf("/projects/") + 10); 
                        projectNameNode.InnerText = projectName;
                        projectNode.AppendChild(projectNameNode);
                        XmlElement creatorNode = XD.CreateElement("Creator");
                        creator = siteCol.Owner.LoginName;
                        // These two Replace calls strip both claim prefixes so that only the bare
                        // account name is written; a login with neither prefix passes through
                        // unchanged.
                        creator = creator.Replace("i:0#.w|", "");
                        creator = creator.Replace("i:0#.f|sqlmember|", "");
                        creatorNode.InnerText = creator;
                        projectNode.AppendChild(creatorNode);
                        XmlElement ownerNode = XD.CreateElement("Owners");
                        XmlElement contributorNode = XD.CreateElement("Contributors");
                        XmlElement visitorNode = XD.CreateElement("Visitors");
                        // The three list elements are attached even when no group matches, so
                        // every Project carries Owners, Contributors and Visitors, which may be
                        // empty.
                        projectNode.AppendChild(ownerNode);
                        projectNode.AppendChild(contributorNode);
                        projectNode.AppendChild(visitorNode);
                        // The SPSite is opened again here, inside the elevated delegate, so the
                        // group and user reads below run with the elevated identity; the using
                        // blocks dispose the site and the web.
                        using (SPSite projectSite = new SPSite(siteCol.Url))
                        {
                            using (SPWeb projectWeb = projectSite.OpenWeb())
                            {
                                SPGroupCollection groups = projectWeb.Groups;
                                
                                foreach (SPGroup group in groups)
                                {
                                    string groupName = group.Name;
                                    // The test "> 0" needs the word after position 0, so "Alpha
                                    // Owners" matches but a group named exactly "Owners" does not.
                                    // A name that holds two keywords puts its users under both
                                    // lists.
                                    if (groupName.IndexOf("Owners") > 0)
                                    {
                                        foreach (SPUser user in group.Users)
                                        {
                                            XmlElement ownerchildNode = XD.CreateElement("Owner");
                                            owner = user.LoginName;
                                            owner = owner.Replace("i:0#.w|", "");
                                            owner = owner.Replace("i:0#.f|sqlmember|", "");
                                            ownerchildNode.InnerText = owner;
                                            ownerNode.AppendChild(ownerchildNode);
                                        }
                                        
                                    }
                                    // Users of the Members groups go under Contributors, so the
                                    // element names do not follow the group names.
                                    if (groupName.IndexOf("Members") > 0)
                                    {
                                        foreach (SPUser user in group.Users)
                                        {
                                            XmlElement contributorchildNode = XD.CreateElement("Contributor");
                                            contributor = user.LoginName;
                                            contributor = contributor.Replace("i:0#.w|", "");
                                            contributor = contributor.Replace("i:0#.f|sqlmember|", "");
                                            contributorchildNode.InnerText = contributor;
                                            contributorNode.AppendChild(contributorchildNode);
                                        }
                                    }
                                    if (groupName.IndexOf("Visitors") > 0)
                                    {
                                        foreach (SPUser user in group.Users)
                                        {
                                            XmlElement visitorchildNode = XD.CreateElement("Visitor");
                                            visitor = user.LoginName;
                                            visitor = visitor.Replace("i:0#.w|", "");
                                            visitor = visitor.Replace("i:0#.f|sqlmember|", "");
                                            visitorchildNode.InnerText = visitor;
                                            visitorNode.AppendChild(visitorchildNode);
                                        }   
                                    }


                                }

                                
                            }
                        }

                    }
                    // This disposes each site collection that was enumerated, whether or not it
                    // matched the filter.
                    siteCol.Dispose();
                }
                // Append the main root node.
                XD.AppendChild(projectsNode);
                
            });
            // If no site matched, this returns an empty Projects element.
            return XD.DocumentElement;
        }
    }
}
