using System.ServiceModel;
using System.Data.Common;
using System.Web.Services;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Serviço que fornece recursos para localização.
	/// </summary>
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
	[WebService(Namespace = "http://www.valrelin.com/")]
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSLocalization : IRMSServer
	{
		/// <summary>
		/// Recupera a língua da localização que está configurada no sistema.
		/// </summary>
		/// <returns>DataSetLocalization</returns>
		[WebMethod][OperationContract]
		string GetLocalizationLanguage();

        /// <summary>
		/// Retorna se o sistema esta configurado para DefaultSchema. 
		/// </summary>
		/// <returns>bool</returns>
        [WebMethod][OperationContract]
        bool IsTenantPathenabledEnabled();
    }
}
