/*
 * Data-server contract, published both as an ASMX web service and as a WCF service, that returns
 * several DataSets for one DataSetParam.
 */
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib{
	//Interface que representa as funcionalidades para retorno de DataSet no DataServer
	[WebServiceBinding("IRMSActionDataSetServer", Namespace=SOLRITRAConstants.NameSpaceValrelin, ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
	[WebService(Namespace=SOLRITRAConstants.NameSpaceValrelin)]
	[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
	public interface IRMSActionDataSetServer:IRMSDataServer
	{
		/// <summary>
		/// Marked for both hosts, so the same call is reachable through either one.
		/// </summary>
		[WebMethod]
		[OperationContract]
		List<DataSet> GetDataSets(DataSetParam param);
	}
}
