using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Services;
using GARMEREL.Lib;
using GARMEREL.Lib.Interfaces.RestService;
using Newtonsoft.Json;
namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	[WebService(Namespace="http://www.valrelin.com/")]
	public interface IRMSRestContext : IRMSServerAutoRegister, IRMSServer, IDisposable
	{
		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="?user={user}")]//*define the URL of our service*
		Stream GetLastContext(string user);

		[OperationContract]
		[WebInvoke(Method="POST",
			BodyStyle = WebMessageBodyStyle.Bare, 
			RequestFormat = WebMessageFormat.Json,  //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,  //set the format to JSON
			UriTemplate = "/setContextItem?user={user}&item={item}")]  //*define the URL of our service*
		Stream SaveContextItem(Stream data, string user, string item);

		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/getcontextiteminfo?user={user}&item={item}&module={module}")]//*define the URL of our service*
		Stream GetContextItemInfo(string user, string item, string module);
	}
}
