/*
 * Declares the formula service contract, published both as an ASMX web service and as a WCF
 * service, so most operations carry both WebMethod and OperationContract. Stored formulas are
 * addressed by coligada, sistema and codFormula, and most variants take a DataTable plus an
 * ownerData object as input. Overloads that add a guid, an isVisualBasic flag or a DataSet get
 * their own operation Name, because WCF rejects two operations with the same name in one contract.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Serviço para execução de fórmulas.
	/// </summary>
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
	[WebService(Namespace = "http://www.valrelin.com/")]
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFormulaServer : IRMSServer
	{
		/// <summary>
		/// Realiza o teste da fórmula.
		/// </summary>
		[WebMethod]
		[OperationContract]
		DataTable GetTestQuery(DataTable table, string codSistema, int codColigada, string codUsuario);

		[WebMethod]
		[OperationContract]
		string ExecuteFromDelphi(int coligada, string sistema, string codFormula, string usuario, string fieldNames, string fieldTypes, string fieldValues);

		/// <summary>
		/// Same inputs as ExecuteFromDelphi plus a guid, exposed as ExecuteFromDelphi2; field
		/// names, types and values arrive as three separate strings rather than as a DataTable.
		/// </summary>
		[WebMethod]
		[OperationContract(Name = "ExecuteFromDelphi2")]
		string ExecuteFromDelphi(int coligada, string sistema, string codFormula, string usuario, string fieldNames, string fieldTypes, string fieldValues, string guid);

		[WebMethod]
		[OperationContract]
		object ExecuteFormula(int coligada, string sistema, string codFormula, string usuario, DataTable table, object ownerData);

		/// <summary>
		/// Runs several formulas in one call against one shared DataTable; each input tuple gives
		/// Coligada, CodFormula and CodFuncao, and each result pairs an object with an int.
		/// </summary>
		[WebMethod]
		[OperationContract]
		System.Collections.Generic.IList<System.ValueTuple<object, int>> ExecuteFormulasInBatch(System.Collections.Generic.IEnumerable<(int Coligada, string CodFormula, int CodFuncao)> formulas, string sistema, string usuario, DataTable table);

		[WebMethod]
		[OperationContract(Name = "ExecuteFormula2")]
		object ExecuteFormula(int coligada, string sistema, string codFormula, string usuario, DataTable table, object ownerData, bool isVisualBasic);

		/// <summary>
		/// The DataSet overloads carry only OperationContract, so they are exposed through WCF but
		/// not as ASMX web methods.
		/// </summary>
		[OperationContract(Name = "ExecuteFormulaDataSet")]
		object ExecuteFormula(int coligada, string sistema, string codFormula, string usuario, DataSet dataSet, object ownerData);

		[OperationContract(Name = "ExecuteFormulaDataSet2")]
		object ExecuteFormula(int coligada, string sistema, string codFormula, string usuario, DataSet dataSet, object ownerData, bool isVisualBasic);

		[WebMethod]
		[OperationContract]
		object TestFormula(int coligada, string sistema, int codTipoFormula, string codFormula, string usuario, DataTable table, object ownerData);

		[WebMethod]
		[OperationContract(Name = "TestFormula2")]
		object TestFormula(int coligada, string sistema, int codTipoFormula, string codFormula, string usuario, DataTable table, object ownerData, bool isVisualBasic);

		/// <summary>
		/// The log text comes back through the out parameter, which WCF returns in the reply
		/// alongside the object result, while useLog and debug are passed in.
		/// </summary>
		[WebMethod]
		[OperationContract]
		object ExecuteFormulaWithLog(int coligada, string sistema, string codFormula, string usuario, DataTable table, object ownerData, bool useLog, out string log, bool debug);

		[WebMethod]
		[OperationContract(Name = "ExecuteFormulaWithLog2")]
		object ExecuteFormulaWithLog(int coligada, string sistema, string codFormula, string usuario, DataTable table, object ownerData, bool useLog, out string log, bool debug, bool isVisualBasic);

		/// <summary>
		/// Unlike ExecuteFormulaWithLog, this also takes codTipoFormula and a delphiCompatibility
		/// flag.
		/// </summary>
		[WebMethod]
		[OperationContract]
		object TestFormulaWithLog(int coligada, string sistema, int codTipoFormula, string codFormula, string usuario, DataTable table, object ownerData, bool useLog, out string log, bool debug, bool delphiCompatibility);

		[WebMethod]
		[OperationContract(Name = "TestFormulaWithLog2")]
		object TestFormulaWithLog(int coligada, string sistema, int codTipoFormula, string codFormula, string usuario, DataTable table, object ownerData, bool useLog, out string log, bool debug, bool delphiCompatibility, bool isVisualBasic);

		/// <summary>
		/// Checks raw formula text passed in textoFormula rather than a stored codFormula, so no
		/// DataTable or ownerData is needed.
		/// </summary>
		[WebMethod]
		[OperationContract]
		object TestSyntax(int coligada, string sistema, int codTipoFormula, string textoFormula, string usuario, bool isVisualBasic);

		[WebMethod]
		[OperationContract]
		bool HasFormula(int coligada, string sistema, string codFormula);

		[WebMethod]
		[OperationContract]
		void ClearCacheFormulaNETFromDelphi(string guid);
	}
}
