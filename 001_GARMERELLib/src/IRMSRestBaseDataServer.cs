/*
 * WCF contract for data access over REST-style calls: service discovery, the current user's data,
 * WADL and grammar documents as XML, and create, read, update and delete calls against a named
 * data server. Unlike the stream-based IRMSRestDataServer, each data call here takes an explicit
 * context, receives its body as a string and returns a frame response. List calls page with start
 * and limit and accept a filter string.
 */
using GARMEREL.Lib.Interfaces.RestService;
using System;
using System.ServiceModel;
using System.Web.Services;
using System.Xml.Linq;
namespace GARMEREL.Lib
{
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
	[WebService(Namespace = "http://www.valrelin.com/")]
	public interface IRMSRestBaseDataServer : IRMSServer, IDisposable
	{
		[OperationContract]
		string GetAvailableServices(string name, int start, int limit);

		[OperationContract]
		string GetUserData();

		[OperationContract]
		XDocument GetExternalGrammar(string serviceName, string item);

		[OperationContract]
		XDocument GetWadl(string serviceName);

		/// <summary>
		/// The record arrives as raw text in data; dataServerName picks the data server that
		/// handles it.
		/// </summary>
		[OperationContract]
		SOLRITRAFrameHtmlResponse Create(SOLRITRAContext context, string data, string dataServerName);

		[OperationContract]
		SOLRITRAFrameHtmlResponse Delete(SOLRITRAContext context, string data, string dataServerName, string id);

		[OperationContract]
		SOLRITRAFrameHtmlResponse Get(SOLRITRAContext context, string dataServerName, string id);

		[OperationContract]
		SOLRITRAFrameHtmlResponse GetAll(SOLRITRAContext context, string dataServerName, int start, int limit, string filter);

		[OperationContract]
		SOLRITRAFrameHtmlResponse Update(SOLRITRAContext context, string data, string dataServerName, string id);

		[OperationContract]
		SOLRITRAFrameHtmlResponse UpdatePartial(SOLRITRAContext context, string data, string dataServerName, string id);

		/// <summary>
		/// This is the only call with a generic response, and it takes result fields and a search
		/// text instead of paging.
		/// </summary>
		[OperationContract]
		SOLRITRAFrameHtmlResponse<object> GetForZoom(SOLRITRAContext context, string dataServerName, string resultFields, string search);
		
		[OperationContract]
		SOLRITRAFrameHtmlResponse GetAllForZoom(SOLRITRAContext context, string dataServerName, int start, int limit, string filter);

	}
}
