/*
 * Checks the Site Links page and the EvveDex feature through the host's admin commands and pages.
 * The links test adds items to the root web's Site Links list and reads the tree's group and link
 * nodes from the page's HTML. The choice test activates the links feature on a project web and
 * reads the list's Group field from the content file. The feature test activates the master-page
 * feature and reads the web's master URLs back.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    [Collection("host")]
    public class SELinksTests
    {
        readonly Host host;

        public SELinksTests(Host host) => this.host = host;

        /// <summary>
        /// Adds one Site Links item through the admin command, with its Title, URL and Group field
        /// values.
        /// </summary>
        void AddLink(string site, string title, string url, string group) =>
            host.Run("admin", "add-item", site, "Site Links", "Title=" + title, "URL=" + url, "Group=" + group);

        [Fact]
        public void Shows_a_tree_of_links_by_group_each_once_and_only_navigable_urls_as_links()
        {
            Assert.Contains("You have not created any links.", host.Get("/SELinks.aspx"));
            // The URL value holds the address and a description after a comma; the same link is
            // added twice, yet the page must show it once.
            AddLink("/", "Grant office", "http://grants.example/office, Grant office", "Grants");
            AddLink("/", "Grant office", "http://grants.example/office, Grant office", "Grants");
            AddLink("/", "Bad link", "javascript:alert(1)", "Research Services");

            string page = host.Get("/SELinks.aspx");
            // The group nodes are expected in this order, Research Services first.
            Assert.Equal(new[] { "Research Services", "Grants" },
                Regex.Matches(page, "tvMyLinks_\\d+_txt\"[^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value));
            var links = Regex.Matches(page, "tvMyLinks_\\d+_\\d+_txt\" href=\"([^\"]*)\"([^>]*)>([^<]*)<").Cast<Match>().ToList();
            Assert.Equal(new[] { "Bad link", "Grant office" }, links.Select(m => m.Groups[3].Value));
            // A javascript: URL is not used as the link's address; the node posts back to the page
            // instead.
            Assert.StartsWith("javascript:__doPostBack", links[0].Groups[1].Value);
            // Only the address part before the comma ends up in the href.
            Assert.Equal("http://grants.example/office", links[1].Groups[1].Value);
            Assert.Contains("target=\"_blank\"", links[1].Groups[2].Value);
            Assert.DoesNotContain("You have not created any links.", page);
            Assert.Contains("href=\"" + Host.Url("/Lists/Site Links/NewForm.aspx") + "\">Add link", page);
        }

        [Fact]
        public void A_link_in_a_new_group_adds_the_group_to_the_choices_once()
        {
            host.Get("/projects/alpha/SELinks.aspx");
            // The feature is activated on the project web after the page has been visited there,
            // so the list and its Group field exist for the links added next.
            host.Run("admin", "activate", "003_SELinks/src/Feature.xml", "/projects/alpha");
            AddLink("/projects/alpha", "Grant office", "http://grants.example/office", "Grants");
            // "grants" differs from "Grants" only in case, so the choices must gain one entry,
            // after the two already there.
            AddLink("/projects/alpha", "Grant rules", "http://grants.example/rules", "grants");

            XElement group = host.Site("/projects/alpha").Elements("List").Single(l => (string)l.Attribute("Title") == "Site Links")
                .Elements("Field").Single(f => (string)f.Attribute("Name") == "Group");
            Assert.Equal(new[] { "General Resources", "Research Services", "Grants" }, group.Descendants("CHOICE").Select(c => c.Value));
        }
    }

    /// <summary>
    /// Checks that activating the EvveDex feature on a web points both of its master URLs at the
    /// master page in that web's own gallery.
    /// </summary>
    [Collection("host")]
    public class EvveDexFeatureTests
    {
        readonly Host host;

        public EvveDexFeatureTests(Host host) => this.host = host;

        [Fact]
        public void Activating_the_feature_on_a_web_sets_its_master_pages()
        {
            host.Run("admin", "activate", "002_EvveDexFeaturesFeature/src/Feature.xml", "/projects/alpha");

            XElement web = host.Site("/projects/alpha");
            Assert.Equal("/projects/alpha/_catalogs/masterpage/LorretraMaster.master", (string)web.Attribute("MasterUrl"));
            Assert.Equal("/projects/alpha/_catalogs/masterpage/LorretraMaster.master", (string)web.Attribute("CustomMasterUrl"));
        }
    }
}
