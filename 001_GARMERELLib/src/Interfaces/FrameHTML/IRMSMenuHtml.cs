/*
 * Defines a contract that serves the HTML frame menu as a JSON REST GET. It is also marked as an
 * ASMX web service under the same namespace.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web.Services;

namespace GARMEREL.Lib.Interfaces.FrameHTML
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    [WebServiceAttribute(Namespace = "http://www.valrelin.com/")]
    public interface IRMSMenuHtml : IRMSServer, IDisposable, IRMSServerAutoRegister
    {
        /// <summary>
        /// An empty UriTemplate binds the GET to the service's base address. The Bare body style
        /// sends the list as the JSON body with no wrapper object.
        /// </summary>
        [WebInvoke(Method = "GET",
        RequestFormat = WebMessageFormat.Json,
        ResponseFormat = WebMessageFormat.Json,
        BodyStyle =  WebMessageBodyStyle.Bare,
        UriTemplate = ""), OperationContract]
        List<MenuOptionsFrameHtml> GetMenuHtml();
    }
}
