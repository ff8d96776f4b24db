using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Preferencias de visualização do grid
	/// </summary>
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
	[WebService(Namespace = "http://www.valrelin.com/")]
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
	public interface IRMSGridPrefsServer : IRMSServerAutoRegister
	{

		/// <summary>
		/// Retorna os nomes dos layouts salvos para o grid
		/// </summary>
		[WebMethod]
		[OperationContract()]
		string[] GetGridLayoutNames(string gridID);
		/// <summary>
		/// Retorna os dados do layout salvo para o grid
		/// </summary>
		[WebMethod]
		[OperationContract()]
		string GetGridLayout(string gridID, string layoutName);
		/// <summary>
		/// Retorna o row do layout salvo para o grid
		/// </summary>
		[WebMethod]
		[OperationContract()]
		DataTable GetGridLayoutRow(string gridID, string layoutName);
		/// <summary>
		/// Salva os dados de um layout de grid no banco de dados
		/// </summary>
		[WebMethod]
		[OperationContract()]
		void SetGridLayout(string gridID, string layoutName, string layoutData);
		[WebMethod]
		[OperationContract()]
		SOLRITRALinkedActionsSettings GetGridActions(string codSistema, int codColigada, string gridID);

		[WebMethod]
		[OperationContract()]
		void SetGridActions(string gridID, SOLRITRALinkedActionsSettings settings);
	}
}
