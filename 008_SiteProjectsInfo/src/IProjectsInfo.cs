/*
 * Declares a WCF contract with one HTTP GET operation at /ProjectsInfo that returns an XML element
 * as the bare response body, with no wrapper around it.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;

namespace SiteProjectsInfo
{
    /// <summary>
    /// Interface IProjectsInfo
    /// </summary>
    [ServiceContract]
    public interface IProjectsInfo
    {
        [OperationContract]
        [WebGet(BodyStyle = WebMessageBodyStyle.Bare, ResponseFormat = WebMessageFormat.Xml, UriTemplate = "/ProjectsInfo")]
        XmlElement GetProjectSiteDetails();
    }
}
