/*
 * Calls the list-management helpers directly, outside a real web request, against a temporary copy
 * of the sample content file. Each test first builds that copy and a fake signed-in request, then
 * creates a list and checks what reading it back returns. The copy is deleted at the end of the
 * test.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Web;
using Microsoft.SharePoint;
using SELinks;
using Xunit;

namespace Backend.Tests
{
    public class SharepointManagerTests
    {
        /// <summary>A copy of the sample content, and a request to /projects/alpha signed in as one of its users.</summary>
        static string UseSampleContent()
        {
            string file = Path.GetTempFileName();
            // Replaces the @PORT@ placeholder with 8080 so site addresses in the content match the
            // request URL below, then points SP_CONTENT_FILE at the copy.
            File.WriteAllText(file, File.ReadAllText(Path.Combine(Host.Root, "stubs/host/content.xml")).Replace("@PORT@", "8080"));
            Environment.SetEnvironmentVariable("SP_CONTENT_FILE", file);
            // Setting HttpContext.Current gives the code under test a current request and user, as
            // a page request would.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1:8080/projects/alpha/SELinks.aspx", ""), new HttpResponse(TextWriter.Null))
            {
                User = new GenericPrincipal(new GenericIdentity(@"i:0#.w|corp\ann.lee"), new string[0]),
            };
            return file;
        }

        [Fact]
        public void CreateNewList_makes_a_list_that_ListExists_finds_once_the_content_file_is_read_anew()
        {
            string file = UseSampleContent();

            Guid id = SharepointManager.CreateNewList("Tasks", "Task list", SPListTemplateType.GenericList);
            // Moves the file's write time a minute ahead so it counts as changed and is read anew,
            // which the test name ties to ListExists finding the list.
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));

            Assert.NotEqual(Guid.Empty, id);
            Assert.True(SharepointManager.ListExists(SPContext.Current.Web, "Tasks"));
            File.Delete(file);
        }

        [Fact]
        public void AddCalendarEvent_keeps_the_events_times_description_and_location()
        {
            string file = UseSampleContent();
            SharepointManager.CreateNewList("Calendar", "Calendar", SPListTemplateType.GenericList);
            var start = new DateTime(2027, 3, 1, 9, 30, 0);

            SharepointManager.AddCalendarEvent("Review", start, start.AddHours(2), "Yearly review", "Room 4");

            SPListItem item = SharepointManager.GetList("Calendar").Items.Single();
            // Times are compared as their ToString text, and Assigned To is expected as "1".
            Assert.Equal(new object[] { "Review", start.ToString(), start.AddHours(2).ToString(), "Yearly review", "Room 4", "1" },
                new[] { "Title", "Start Time", "End Time", "Description", "Location", "Assigned To" }.Select(name => item[name]));
            File.Delete(file);
        }
    }
}
