/*
 * Contract for a long-running process that can be set up, executed, aborted and monitored, marked
 * for use both as an ASMX web service and as a WCF service. Callers obtain the schema, parameters
 * or data for an owner object, pass parameters to Execute, then poll Progress and Status. Logs are
 * listed, read as text, fetched as bytes or deleted, each call taking a parameter set.
 */
using System;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
	[WebService(Namespace="http://www.valrelin.com/")]
	[WebServiceBinding(Namespace="http://www.valrelin.com/", ConformsTo=WsiProfiles.BasicProfile1_1, EmitConformanceClaims=true)]
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	public interface IRMSProcess : IRMSServer, IDisposable
	{
		int Progress { [WebMethod] [OperationContract]  get; }

		/// <summary>
		/// Only the getter is a web method; the setter is exposed over WCF alone.
		/// </summary>
		SOLRITRAProcessStatus Status { [WebMethod] [OperationContract]  get; [OperationContract]  set; }

		string StatusText { [WebMethod] [OperationContract]  get; }

		string StatusMessage { [WebMethod] [OperationContract]  get; [OperationContract]  set; }

		Exception Exception { [WebMethod] [OperationContract]  get; [OperationContract]  set; }

		string ExceptionSerialized { [WebMethod] [OperationContract]  get; }

		/// <summary>
		/// Unlike Status and StatusMessage, KeepLog has both accessors marked as web methods.
		/// </summary>
		bool KeepLog { [WebMethod] [OperationContract]  get; [WebMethod] [OperationContract]  set; }

		ProcessControllerContextMode ContextMode { [WebMethod] [OperationContract]  get; }

		[WebMethod]
		[OperationContract]
		System.Data.DataSet ReadData(object ownerData);

		[WebMethod]
		[OperationContract]
		SOLRITRAParamsProc ReadParams(object ownerData);

		[WebMethod]
		[OperationContract]
		void Execute(ref SOLRITRAParamsProc parameters);

		[WebMethod]
		[OperationContract]
		void Abort();

		[WebMethod]
		[OperationContract]
		string GetLog(SOLRITRAParamsProc Params, string logName);

		[WebMethod]
		[OperationContract]
		string[] GetLogList(SOLRITRAParamsProc Params);

		[WebMethod]
		[OperationContract]
		void DeleteLog(SOLRITRAParamsProc Params, string logName);

		[WebMethod]
		[OperationContract]
		byte[] GetLogFile(SOLRITRAParamsProc Params, string logName);

		[WebMethod]
		[OperationContract]
		SOLRITRAProcessSupport GetProcessSupport();

		[WebMethod]
		[OperationContract]
		SOLRITRAParamsProc GetSchema(object ownerData);
	}
}
