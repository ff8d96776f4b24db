/*
 * Contract, marked for both WCF and ASMX use, that looks up a job log identifier either by system
 * code and job id or by job id and execution id.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	[ServiceContract(Namespace="http://www.valrelin.com/")]
	[System.Web.Services.WebServiceBinding(Namespace="http://www.valrelin.com/", ConformsTo=System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims=true)]
	[System.Web.Services.WebServiceAttribute(Namespace="http://www.valrelin.com/")]
	public interface IRMSReportScheduleCheckerServer : IRMSServer, IDisposable
	{
		/// <summary>
		/// Distinct operation names keep the two overloads apart in WCF.
		/// </summary>
		[OperationContract(Name="GetIdJobLog1")]
		[System.Web.Services.WebMethod]
		int GetIdJobLog(string codSistema, int JobId);
		
		[OperationContract(Name="GetIdJobLog2")]
		[System.Web.Services.WebMethod]
		int GetIdJobLog(int JobId, int JobIdExec);
	
	}
}
