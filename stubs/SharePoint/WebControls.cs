// Stand-in for SharePoint's page helpers, its error page and its long-operation wait page.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.Utilities
{
    public enum SPRedirectFlags { Default }

    public static class SPUtility
    {
        /// <summary>Shows the error page with the message in place of the rest of the response, and ends it.</summary>
        public static void TransferToErrorPage(string message)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.Write("<html><body><h1>Error</h1><p>" + HttpUtility.HtmlEncode(message) + "</p></body></html>");
            response.End();
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public static class SPControl
    {
        public static SPWeb GetContextWeb(HttpContext context) => SPContext.Current.Web;
    }

    public class SPLongOperation
    {
        readonly Page page;

        public SPLongOperation(Page page) => this.page = page;

        public string LeadingHTML { get; set; }

        public string TrailingHTML { get; set; }

        /// <summary>Sends the wait page to the browser at once, in place of whatever the response held.</summary>
        public void Begin()
        {
            HttpResponse response = page.Response;
            response.Clear();
            response.StatusCode = 200;
            response.RedirectLocation = null;
            response.Write("<html><body>" + LeadingHTML + TrailingHTML);
            response.Flush();
        }

        /// <summary>Sends the browser on to the page in the same response, and ends it.</summary>
        public void End(string strRedirectPage, Utilities.SPRedirectFlags rgfRedirect, HttpContext context, string queryString)
        {
            string url = strRedirectPage + (string.IsNullOrEmpty(queryString) ? "" : "?" + queryString);
            context.Response.Write("<script type=\"text/javascript\">window.location.replace("
                + HttpUtility.JavaScriptStringEncode(url, true) + ");</script></body></html>");
            context.Response.End();
        }
    }
}
