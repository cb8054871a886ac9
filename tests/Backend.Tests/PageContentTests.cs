using System;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    [Collection("host")]
    public class PageContentTests
    {
        readonly Host host;

        public PageContentTests(Host host) => this.host = host;

        [Fact]
        public void Disclaimer_shows_the_text_attachments_of_item_1()
        {
            host.Get("/Disclaimer.aspx");
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(dir, "a.txt"), "First line\r\nSecond <line>\r\n");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "Thanks.");
            File.WriteAllText(Path.Combine(dir, "c.pdf"), "%PDF-1.4");
            File.WriteAllText(Path.Combine(dir, "NOTES"), "Notes");
            // Four files are attached to a new Disclaimer item, among them NOTES with no extension
            // and c.pdf, so both the accepted .txt files and the rejected ones are exercised.
            host.Run("admin", "add-item", "/", "Disclaimer", "Title=Terms", "--attach", dir + "/NOTES", "--attach", dir + "/a.txt", "--attach", dir + "/b.txt", "--attach", dir + "/c.pdf");

            string page = host.Get("/Disclaimer.aspx");
            // The two .txt files are joined in order, each line break becomes <br/> and markup is
            // encoded; a.txt's final line break is what puts a <br/> before "Thanks.".
            Assert.Contains("<div id=\"Part_ctl00_divPageContent\">First line<br/>Second &lt;line&gt;<br/>Thanks.</div>", page);
            // The files without a .txt extension produce this message.
            Assert.Contains(">Invalid file extension, Please select .txt file.<", page);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Summon_Search_shows_the_library_search_in_a_frame() =>
            Assert.Matches("<iframe id=\"Part_ctl00_frame1\"[^>]* src=\"http://library.summon.example\"", host.Get("/SummonSearch.aspx"));

        [Fact]
        public void Research_Data_Store_links_the_project_folder()
        {
            // The link's target uses forward slashes while its text is the backslashed share path,
            // both holding the machine name.
            string machine = Environment.MachineName;
            Assert.Contains("href=\"//rdprojects.example/projects/" + machine + "/alpha\" target=\"_blank\">\\\\rdprojects.example\\projects\\" + machine + "\\alpha</a>",
                host.Get("/projects/alpha/ResearchDataStore.aspx"));
            // The root web has no project name, so both its link and its text end at the trailing
            // separator.
            Assert.Contains("href=\"//rdprojects.example/projects/" + machine + "/\" target=\"_blank\">\\\\rdprojects.example\\projects\\" + machine + "\\</a>",
                host.Get("/ResearchDataStore.aspx"));
        }
    }
}
