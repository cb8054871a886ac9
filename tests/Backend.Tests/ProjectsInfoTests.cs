/*
 * Checks the projects web service's XML against sites from the initial content plus ones added
 * here, so its listing and its stripping of login prefixes are seen together.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    [Collection("host")]
    public class ProjectsInfoTests
    {
        readonly Host host;

        public ProjectsInfoTests(Host host) => this.host = host;

        /// <summary>
        /// Builds a Group element of the content file holding one User per login given.
        /// </summary>
        static XElement Group(string name, params string[] logins) =>
            new XElement("Group", new XAttribute("Name", name), logins.Select(l => new XElement("User", new XAttribute("LoginName", l))));

        [Fact]
        public void Lists_each_project_site_with_its_creator_owners_contributors_and_visitors()
        {
            host.AddSite("/projects/beta", "i:0#.f|sqlmember|dee.fox", Group("beta Owners", "i:0#.f|sqlmember|dee.fox"),
                Group("beta Members", @"i:0#.w|corp\eve.ng", "i:0#.f|sqlmember|fay.oh"), Group("beta Visitors"));
            // A personal site is added too, and the expected reply has no project for it.
            host.AddSite("/my/personal/gus_ray", "gus.ray", Group("gus.ray Owners", @"i:0#.w|corp\gus.ray"));

            XElement projects = XElement.Parse(host.Get("/_vti_bin/SiteProjectsInfo/ProjectsInfo.svc/ProjectsInfo"));
            // Claim prefixes are dropped from logins, so "i:0#.f|sqlmember|dee.fox" becomes
            // dee.fox and "i:0#.w|corp\eve.ng" becomes corp\eve.ng; the Members group fills
            // Contributors, and the empty Visitors group gives an empty element.
            Assert.Equal("<Projects>"
                + @"<Project><ProjectName>alpha</ProjectName><Creator>corp\ann.lee</Creator><Owners><Owner>corp\ann.lee</Owner></Owners>"
                + @"<Contributors><Contributor>corp\bob.ray</Contributor></Contributors><Visitors><Visitor>cy.dunn</Visitor></Visitors></Project>"
                + @"<Project><ProjectName>beta</ProjectName><Creator>dee.fox</Creator><Owners><Owner>dee.fox</Owner></Owners>"
                + @"<Contributors><Contributor>corp\eve.ng</Contributor><Contributor>fay.oh</Contributor></Contributors><Visitors /></Project>"
                + "</Projects>", projects.ToString(SaveOptions.DisableFormatting));
        }
    }
}
