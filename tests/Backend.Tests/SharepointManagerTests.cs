using System;
using System.IO;
using System.Web;
using Microsoft.SharePoint;
using SELinks;
using Xunit;

namespace Backend.Tests
{
    public class SharepointManagerTests
    {
        [Fact]
        public void CreateNewList_makes_a_list_that_ListExists_finds_once_the_content_file_is_read_anew()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, File.ReadAllText(Path.Combine(Host.Root, "stubs/host/content.xml")).Replace("@PORT@", "8080"));
            Environment.SetEnvironmentVariable("SP_CONTENT_FILE", file);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1:8080/projects/alpha/SELinks.aspx", ""), new HttpResponse(TextWriter.Null));

            Guid id = SharepointManager.CreateNewList("Tasks", "Task list", SPListTemplateType.GenericList);
            File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));

            Assert.NotEqual(Guid.Empty, id);
            Assert.True(SharepointManager.ListExists(SPContext.Current.Web, "Tasks"));
            File.Delete(file);
        }
    }
}
