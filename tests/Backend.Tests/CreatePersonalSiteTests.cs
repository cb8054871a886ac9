/*
 * Drives the personal-site page through the running host as three users and checks both the
 * replies and the content file the host wrote. The first user gets a new site collection with its
 * solution, groups, read access and profile property. The second has a site added beforehand at a
 * differently cased path and is expected to see the error message instead of the redirect script.
 * The third already has a site and is sent to the web's page with no create button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// All classes in this collection share one started host and one content file, so sites added
    /// by one test stay for the tests after it.
    /// </summary>
    [Collection("host")]
    public class CreatePersonalSiteTests
    {
        readonly Host host;

        public CreatePersonalSiteTests(Host host) => this.host = host;

        [Fact]
        public void Creates_the_users_site_collection_and_points_the_profile_at_it()
        {
            string page = host.Get("/CreatePersonalSite.aspx");
            // Host.Post leaves image inputs out of the form, so the click on the create button is
            // posted as its .x and .y coordinates.
            string wait = host.Post("/CreatePersonalSite.aspx", page, new Dictionary<string, string>
            {
                ["Part$ctl00$imgBtnCreateSite.x"] = "5",
                ["Part$ctl00$imgBtnCreateSite.y"] = "5",
            });
            Assert.Contains("<H3>Creating personal site</H3>", wait);
            // The redirect is a script at the end of the wait page, so it is checked in the body
            // rather than in a Location header.
            Assert.Contains("window.location.replace(\"" + Host.Url("/default.aspx") + "\")", wait);

            XElement site = host.Site("/my/personal/jo_smith");
            Assert.Equal(Host.Jo, (string)site.Attribute("Owner"));
            Assert.Equal("LorreTraMyContentV8.wsp", Host.Items(site, "Solution Gallery").Single()["FileLeafRef"]);
            Assert.Single(site.Elements("Solution"));
            Assert.Equal(new[] { "jo.smith Owners", "jo.smith Members", "jo.smith Visitors" }, site.Elements("Group").Select(g => (string)g.Attribute("Name")));
            Assert.Equal(Host.Jo, (string)site.Element("Group").Element("User").Attribute("LoginName"));
            Assert.Contains(site.Elements("RoleAssignment"), r => (string)r.Attribute("Member") == "All Authenticated Users" && (string)r.Attribute("Role") == "Read");
            // The profile is read from the saved file, so this passes only if the page committed
            // the profile with the site's path as its first property.
            Assert.Equal("/my/personal/jo_smith", XDocument.Load(host.ContentFile).Root.Elements("Profile")
                .Single(p => (string)p.Attribute("Account") == @"corp\jo.smith").Element("Property").Value);
        }

        [Fact]
        public void Shows_the_error_instead_of_going_home_when_the_site_cant_be_created()
        {
            const string kim = @"0#.w|corp\kim.lee";
            // The site exists before the page runs, so creating Kim's site is expected to fail and
            // the page must report it.
            host.AddSite("/my/personal/Kim_Lee", "Kim.Lee");

            string page = host.Get("/CreatePersonalSite.aspx", kim);
            string reply = host.Post("/CreatePersonalSite.aspx", page, new Dictionary<string, string>
            {
                ["Part$ctl00$imgBtnCreateSite.x"] = "5",
                ["Part$ctl00$imgBtnCreateSite.y"] = "5",
            }, user: kim);
            Assert.Contains("Your personal site has not been created successfully, please contact your RIC administrator.", reply);
            // The error page replaces the whole response, so no redirect script may follow the
            // message.
            Assert.DoesNotContain("window.location.replace", reply);
        }

        [Fact]
        public void Sends_a_user_whose_site_exists_home_without_a_button()
        {
            // Ann signs in with a forms claim, not a Windows one, and her site already exists
            // under the path given here.
            host.AddSite("/my/personal/ann_lee_corp", "ann.lee@corp");

            string page = host.Get("/projects/alpha/CreatePersonalSite.aspx", "0#.f|sqlmember|ann.lee@corp");
            // The page is reached under /projects/alpha, so the heading must show that web's URL
            // and not the root's.
            Assert.Contains("<h1>" + Host.Url("/projects/alpha") + "</h1>", page);
            Assert.DoesNotContain("imgBtnCreateSite", page);
        }
    }
}
