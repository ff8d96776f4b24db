/*
 * REST profile contract served through WCF web HTTP, with JSON requests and responses. It has
 * routes to get, remove and set a user's profile for a page. Get and remove select entries by
 * user, page and data code. Set posts the profile object as the request body.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;
using System.IO;
using System.Web.Services;
namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    public interface IRMSRestProfiler : IRMSServerAutoRegister, IRMSServer, IDisposable
    {

        /// <summary>
        /// Query values in the template bind by name to the method arguments of the same name.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "GET",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json, //set the format to JSON
            ResponseFormat = WebMessageFormat.Json,//set the format to JSON
            UriTemplate = "/GetProfile/?userCode={userCode}&pageId={pageId}&dataCode={dataCode}")]//*define the URL of our service*
        Stream GetProfile(string userCode, string pageId, string dataCode);

        /// <summary>
        /// The method returns void, so a DELETE call gets no content back from it.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "DELETE",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json, //set the format to JSON
            ResponseFormat = WebMessageFormat.Json,//set the format to JSON
            UriTemplate = "/RemoveProfile/?userCode={userCode}&pageId={pageId}&dataCode={dataCode}")]//*define the URL of our service*
        void RemoveProfile(string userCode, string pageId, string dataCode);

        /// <summary>
        /// With a bare body style, profileData is read from the whole request body, while userCode
        /// and pageId come from the query string.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method="POST",
            BodyStyle = WebMessageBodyStyle.Bare,
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json,
            UriTemplate = "/SetProfile/?userCode={userCode}&pageId={pageId}")]
        void SetProfile(string userCode, string pageId, Object profileData);

    }
}
