/*
 * Service contract for CRC checks on parameters and licence, optionally including the version, and
 * on menus by tagMenu, codPerfil and codSistema.
 */
using System.ServiceModel;
using System.Web.Services;


namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSCheckCRCWin32Server : IRMSServer
    {
        /// <summary>
        /// The _1 and _2 names keep the two overloads apart as operations.
        /// </summary>
        [OperationContract(Name = "CheckCRCParamsAndLicence_1")]
        bool CheckCRCParamsAndLicence();

        [OperationContract(Name="CheckCRCParamsAndLicence_2")]
        bool CheckCRCParamsAndLicence(bool checkVersion);
        [OperationContract(Name="CheckCRCAutzMenu")]
        bool CheckCRCAutzMenu(string tagMenu, string codPerfil, string codSistema);
    }
}
