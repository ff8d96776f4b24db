/*
 * REST-style WCF contract, inheriting IRMSServer and IRMSServerAutoRegister, that returns identity
 * data as JSON through two GET operations and one POST that reads a raw request stream. Returning
 * Stream with the Bare body style passes the reply bytes to the caller without a wrapper.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography.X509Certificates;
using GARMEREL.Lib.Monitoring.Tracklog;
using System.IO;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSIdentityRestServer : IRMSServer, IRMSServerAutoRegister
    {
        [OperationContract, WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "")]
        System.IO.Stream Identity();

        [OperationContract, WebInvoke(Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "/Annonymous")]
        System.IO.Stream Annonymous();

        /// <summary>
        /// Shares the empty UriTemplate with Identity; only the HTTP method, POST rather than GET,
        /// decides which operation handles a request to the base address.
        /// </summary>
        [OperationContract, WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare, UriTemplate = "")]
        System.IO.Stream IdentityPost(System.IO.Stream input);
    }
}
