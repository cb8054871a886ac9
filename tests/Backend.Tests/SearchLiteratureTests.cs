/*
 * Drives the literature search page through the shared host fixture, posting forms the way a
 * browser would and reading results back out of the returned HTML with regular expressions. The
 * first test takes one query through paging, switching to the UKPMC results, saving the query,
 * reopening it from its saved URL and bookmarking rows. The second test checks validation alerts
 * and no-result messages. Each Post is handed the previous response, so the steps inside a test
 * must run in the order written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Backend.Tests
{
    [Collection("host")]
    public class SearchLiteratureTests
    {
        const string Page = "/projects/alpha/SearchLiterature.aspx";
        /// <summary>
        /// Prefix of posted control names inside the page's part. The rendered ids use underscores
        /// instead, as in the Text and Enabled patterns.
        /// </summary>
        const string P = "Part$ctl00$";
        readonly Host host;

        public SearchLiteratureTests(Host host) => this.host = host;

        static Dictionary<string, string> Click(string button, params (string Name, string Value)[] fields)
        {
            // Posts an image-button click as its .x and .y coordinates, which is how such a button
            // reports being pressed. Extra fields get the same prefix, so ("txtSearch", "malaria")
            // becomes Part$ctl00$txtSearch.
            var form = new Dictionary<string, string> { [P + button + ".x"] = "4", [P + button + ".y"] = "4" };
            foreach (var field in fields)
                form[P + field.Name] = field.Value;
            return form;
        }

        static Dictionary<string, string> None => new Dictionary<string, string>();

        /// <summary>
        /// Captures the text from the element's opening tag up to the next tag. Trailing spaces are
        /// kept, and a missing id yields an empty string.
        /// </summary>
        static string Text(string page, string id) => Regex.Match(page, "id=\"Part_ctl00_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;

        /// <summary>
        /// True when the element exists and its opening tag lacks the aspNetDisabled marker. A
        /// missing element counts as disabled.
        /// </summary>
        static bool Enabled(string page, string id) => Regex.IsMatch(page, "id=\"Part_ctl00_" + id + "\"(?![^>]*aspNetDisabled)");

        /// <summary>
        /// Collects every result row's title in page order, so the array length is the number of
        /// rows shown.
        /// </summary>
        static string[] Titles(string page) => Regex.Matches(page, "lblTitle_\\d+\">([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();

        static string Alert(string page) => Regex.Match(page, @"window.alert\('([^']*)'\)").Groups[1].Value;

        [Fact]
        public void Searches_pages_saves_and_reruns_a_query_and_bookmarks_results()
        {
            string page = host.Post(Page, host.Get(Page), Click("btnSearch", ("txtSearch", "malaria"), ("chkSearchSources$0", "Bing")));
            // With 23 Bing hits at ten per page, the pages are 1-10, 11-20 and 21-23. The last
            // page holds three rows, and only the first and last pages disable a button.
            Assert.Equal("1-10 of 23", Text(page, "lblPageText"));
            Assert.False(Enabled(page, "btnPrev"));
            page = host.Post(Page, page, Click("btnNext"));
            Assert.Equal("11-20 of 23", Text(page, "lblPageText"));
            Assert.True(Enabled(page, "btnPrev") && Enabled(page, "btnNext"));
            page = host.Post(Page, page, Click("btnNext"));
            Assert.Equal("21-23 of 23", Text(page, "lblPageText"));
            Assert.Equal(3, Titles(page).Length);
            Assert.False(Enabled(page, "btnNext"));
            page = host.Post(Page, page, Click("btnPrev"));
            Assert.Equal("11-20 of 23", Text(page, "lblPageText"));

            // Searching again with UKPMC also ticked restarts at the first page and still shows
            // the Bing count. The UKPMC results appear only after their link is clicked.
            page = host.Post(Page, page, Click("btnSearch", ("chkSearchSources$1", "UKPMC")));
            Assert.Equal("1-10 of 23", Text(page, "lblPageText"));
            // Passing None plus a control name as the last argument posts a link click instead of
            // an image-button click.
            page = host.Post(Page, page, None, P + "lnkUKPMCSearch");
            Assert.Equal("1-10 of 13", Text(page, "lblPageText"));
            Assert.Equal("Malaria: Plasmodium falciparum", Titles(page)[0]);
            page = host.Post(Page, page, Click("btnNext"));
            Assert.Equal("11-13 of 13", Text(page, "lblPageText"));

            // Opening the save form and then cancelling hides the description box and stores
            // nothing in the Saved Queries list.
            page = host.Post(Page, host.Post(Page, page, Click("btnSaveQuery")), Click("btnCancel"));
            Assert.DoesNotContain("txtQueryDesc", page);
            Assert.Empty(Host.Items(host.Site("/projects/alpha"), "Saved Queries"));
            page = host.Post(Page, host.Post(Page, page, Click("btnSaveQuery")), Click("btnSave", ("txtQueryDesc", "Malaria articles")));
            Assert.Equal("Your query has been saved successfully.", Text(page, "lblResults"));
            var saved = Host.Items(host.Site("/projects/alpha"), "Saved Queries").Single();
            Assert.Equal("malaria", saved["Title"]);
            Assert.Equal("Malaria articles", saved["Query Description"]);
            // The saved URL carries the query string that a plain GET relies on to rebuild the
            // UKPMC results.
            Assert.Equal(Host.Url(Page) + "?key1=malaria&key2=UKPMC&key3=true&key4=true", saved["URL"]);

            page = host.Get(saved["URL"]);
            Assert.Equal("1-10 of 13", Text(page, "lblPageText"));
            Assert.Equal("Bing Search", Text(page, "lnkBingSearch"));
            Assert.Equal("UKPMC Search ", Text(page, "lnkUKPMCSearch"));
            // Ticks the first and third UKPMC rows and bookmarks them. The stored items keep that
            // order, with their URL, abstract text and search text.
            page = host.Post(saved["URL"], page, new Dictionary<string, string>
            {
                [P + "grdUKPMCSearch$ctl02$chkSearch"] = "on",
                [P + "grdUKPMCSearch$ctl04$chkSearch"] = "on",
            }, P + "lnkSaveBookmarks");
            Assert.Equal("Selected records have been bookmarked successfully. ", Text(page, "lblResults"));
            var marks = Host.Items(host.Site("/projects/alpha"), "Bookmarks").ToList();
            Assert.Equal(new[] { "Malaria: vaccine efficacy", "Malaria: artemisinin resistance" }, marks.Select(m => m["Title"]));
            Assert.Equal("http://ukpmc.ac.uk/abstract/MED/200001", marks[0]["URL"]);
            Assert.Equal("A study of vaccine efficacy and malaria.", marks[0]["Description"]);
            Assert.Equal("malaria", marks[0]["Search Text"]);
        }

        [Fact]
        public void Tells_the_user_what_is_missing_or_found_nothing()
        {
            // Runs against the site root instead of the project page, and every post starts from
            // the same freshly loaded page.
            const string root = "/SearchLiterature.aspx";
            string empty = host.Get(root);
            Assert.Equal("Please enter text for search.", Alert(host.Post(root, empty, Click("btnSearch", ("chkSearchSources$0", "Bing")))));
            Assert.Equal("Please check at least one Information Source.", Alert(host.Post(root, empty, Click("btnSearch", ("txtSearch", "malaria")))));
            // Each source on its own gives the same no-results message for a term with no matches.
            foreach (var source in new[] { ("chkSearchSources$0", "Bing"), ("chkSearchSources$1", "UKPMC") })
                Assert.Equal("We didn't find any results for zebrafish", Text(host.Post(root, empty, Click("btnSearch", ("txtSearch", "zebrafish"), source)), "lblResults"));
            string found = host.Post(root, empty, Click("btnSearch", ("txtSearch", "asthma"), ("chkSearchSources$0", "Bing")));
            // Saving bookmarks while results are shown but no row is ticked is refused with an
            // alert.
            Assert.Equal("Please select a record.", Alert(host.Post(root, found, None, P + "lnkSaveBookmarks")));
        }
    }
}
