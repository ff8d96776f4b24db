/*
 * Declares the user context service. It reads and stores a user's last coligada and last
 * SOLRITRAContext, lists the systems a user may use, and returns property options and summaries
 * for a module. Most operations take the caller's SOLRITRAContext and return a DataSet, a
 * DataTable or a simple value. GetSistemasPermitidos returns typed SistemasDTO items instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IdentityModel.Tokens.Jwt;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Web;
using System.Web.Services;
using System.Web.UI;

namespace GARMEREL.Lib
{
    [WebService(Namespace = "http://www.valrelin.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSContextServer : IRMSServerAutoRegister
    {
        /// <summary>
        /// GetCNPJ is the only member here without WebMethod, so it is reachable through WCF but
        /// not through the ASMX binding.
        /// </summary>
        [OperationContract]
        string GetCNPJ(int codColigada);

        [OperationContract]
        [WebMethod]
        DataSet GetPropertyOptions(SOLRITRAContext context, string propertyName, string module);

        [OperationContract]
        [WebMethod]
        DataSet GetPropertiesOptions(SOLRITRAContext context, List<ContextPropsDto> listContextPropsDto);

        /// <summary>
        /// Obsolete in favour of GetSistemasPermitidos, which takes a user code string instead of a
        /// whole context and returns typed items.
        /// </summary>
        [OperationContract]
        [WebMethod]
        [Obsolete("Utilize o método GetSistemasPermitidos que retorna objeto tipado.")]
        DataTable GetSistemasPermitidosColigada(SOLRITRAContext context, int coligada);

        [OperationContract]
        [WebMethod]
        IEnumerable<GARMEREL.Lib.GModulo.SistemasDTO> GetSistemasPermitidos(string codUsuario, Int32 coligada);

        [OperationContract]
        [WebMethod]
        string GetCurrentContextStr(SOLRITRAContext context, string Module);

        [OperationContract]
        [WebMethod]
        DataSet GetPropertiesSummary(SOLRITRAContext context, string Module);

        /// <summary>
        /// GetLastColigada pairs with SetLastColigada, and GetLastContext pairs with
        /// SetLastContext. In the second pair the getter takes only a user code, not a context.
        /// </summary>
        [OperationContract]
        [WebMethod]
        int GetLastColigada(SOLRITRAContext context);

        [OperationContract]
        [WebMethod]
        void SetLastColigada(SOLRITRAContext context, int CodColigada);

        [OperationContract]
        [WebMethod]
        void CheckCRCNewCol(SOLRITRAContext context, int NewCodColigada);

        [OperationContract]
        [WebMethod]
        int GetFirstAllowedCol(SOLRITRAContext context);

        [OperationContract]
        [WebMethod]
        SOLRITRAContext GetLastContext(string CodUsuario);

        [OperationContract]
        [WebMethod]
        void SetLastContext(SOLRITRAContext context);

        [OperationContract]
        [WebMethod]
        string GetUnloadedProperties(SOLRITRAContext context, string module, object[] contextRequiredProps);
    }
}
