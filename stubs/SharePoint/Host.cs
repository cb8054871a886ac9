// Stand-in for the parts of SharePoint's host that the parts rely on: sign-in, site routing, the web
// part zone and the factory of its WCF services.
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;

[assembly: InternalsVisibleTo("Admin")]

namespace Microsoft.SharePoint.ApplicationRuntime
{
    /// <summary>
    /// Asks for HTTP Basic credentials and takes the user name as the identity (the password is not checked),
    /// then rewrites /site-collection-path/X to /X, so that one set of pages serves every site collection.
    /// </summary>
    public class SPRequestModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.AuthenticateRequest += (sender, e) => Authenticate(application);
            application.PostMapRequestHandler += (sender, e) =>
            {
                if (application.Context.Items[AskedPath] != null)
                    application.Context.RewritePath((string)application.Context.Items[AskedPath], application.Context.Request.PathInfo, Query(application.Context), true);
            };
        }

        const string AskedPath = "SPRequestModule.AskedPath";

        static string Query(HttpContext context) =>
            context.Request.RawUrl.Contains("?") ? context.Request.RawUrl.Substring(context.Request.RawUrl.IndexOf('?') + 1) : "";

        static void Authenticate(HttpApplication application)
        {
            HttpContext context = application.Context;
            string header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"SharePoint\"");
                application.CompleteRequest();
                return;
            }
            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            context.User = new GenericPrincipal(new GenericIdentity(credentials.Split(':')[0], "Basic"), new string[0]);

            // The page is found at /X, then the asked-for path is put back, so Request.Url still shows it.
            string path = context.Request.FilePath;
            string sitePath = SPStore.SitePath(SPStore.SiteFor(path));
            if (sitePath.Length > 0 && path.Length > sitePath.Length + 1)
            {
                context.Items[AskedPath] = path;
                context.RewritePath(path.Substring(sitePath.Length), context.Request.PathInfo, Query(context), true);
            }
        }

        public void Dispose() { }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>
    /// As SharePoint's zones do, renders each part's child controls inside a div with the part's client id
    /// (Mono's WebPart throws when it renders itself, and Mono has no WebPartManager).
    /// </summary>
    public class WebPartZone : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (Control part in Controls)
            {
                if (!(part is WebPart))
                {
                    part.RenderControl(writer);
                    continue;
                }
                writer.Write("<div id=\"" + part.ClientID + "\">");
                foreach (Control child in part.Controls)
                    child.RenderControl(writer);
                writer.Write("</div>");
            }
        }
    }
}

namespace Microsoft.SharePoint.Client.Services
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BasicHttpBindingServiceMetadataExchangeEndpointAttribute : Attribute { }

    /// <summary>Mono's CreateServiceHost(string, Uri[]) throws NotImplementedException, so the service type is resolved here.</summary>
    public class MultipleBaseAddressWebServiceHostFactory : WebServiceHostFactory
    {
        public override ServiceHostBase CreateServiceHost(string constructorString, Uri[] baseAddresses) =>
            CreateServiceHost(System.Web.Compilation.BuildManager.GetType(constructorString, true), baseAddresses);
    }
}
