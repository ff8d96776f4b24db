using GARMEREL.Lib;
using GARMEREL.Lib.Interfaces.RestService;
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Services;
using System.Xml;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	[WebService(Namespace="http://www.valrelin.com/")]
	public interface IRMSRestDataServer : IRMSServerAutoRegister, IRMSServer, IDisposable
	{
		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json)]
		Stream GetAvailableServices(string name, int start, int limit);

		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate = "/app/getUserData")]  //*define the URL of our service*
		Stream GetUserData();

		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Xml,												 //set the format to XML
			UriTemplate="/service/{serviceName}/{item}")]//*define the URL of our service*
		Stream GetExternalGrammar(string serviceName, string item);

		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Xml,												 //set the format to XML
			UriTemplate="/service/{serviceName}")]//*define the URL of our service*
		Stream GetWadl(string serviceName);

		[OperationContract]
		[WebInvoke(Method="POST",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/rest/{dataServerName}")]//*define the URL of our service*
		Stream Create(Stream data, string dataServerName);

		[OperationContract]
		[WebInvoke(Method="DELETE",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/rest/{dataServerName}/{id}")]  //*define the URL of our service*
		Stream Delete(Stream data, string dataServerName, string id);

		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/rest/{dataServerName}/{id}")]//*define the URL of our service*
		Stream Get(string dataServerName, string id);

		[OperationContract]
		[WebInvoke(Method="GET",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat=WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat=WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/rest/{dataServerName}?start={start}&limit={limit}&filter={filter}")]//*define the URL of our service*
		Stream GetAll(string dataServerName, int start, int limit, string filter);

		[OperationContract]
		[WebInvoke(Method="PUT", 
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/rest/{dataServerName}/{id}")]  //*define the URL of our service*
		Stream Update(Stream data, string dataServerName, string id);

		[OperationContract]
		[WebInvoke(Method="PATCH",
			BodyStyle = WebMessageBodyStyle.Bare,
			RequestFormat = WebMessageFormat.Json, 												 //set the format to JSON
			ResponseFormat = WebMessageFormat.Json,												 //set the format to JSON
			UriTemplate="/rest/{dataServerName}/{id}")]  //*define the URL of our service*
		Stream UpdatePartial(Stream data, string dataServerName, string id);

	}
}
