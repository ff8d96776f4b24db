/*
 * WCF contract for the cloud license server, extending IRMSServer. Most operations begin with the
 * same clientIP, clientPort and MDIThreadId arguments, followed by the data each call needs.
 * License handling goes through GetLicense, RenewLicense, ReleaseLicense and ReleaseLicenseBatch,
 * and usage data is sent through SetInfoRotina and SendMetrics. Overloads are given distinct
 * operation Names, as WCF requires.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using GARMEREL.Lib.LicenceServer;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSLicenseServerCloud : IRMSServer
    {
        [OperationContract]
        int GetInfoSegment(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        int GetInfoSerie(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        bool GetInfoFullDeterminado(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        string GetInfoVersion(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        int GetVersion(string clientIP, int clientPort, int MDIThreadId);
        /// <summary>
        /// Exposed as GetVersionForConfiguration; adds a serverIp and a serverPort to the client
        /// arguments.
        /// </summary>
        [OperationContract(Name = "GetVersionForConfiguration")]
        int GetVersion(string clientIP, int clientPort, int MDIThreadId, string serverIp, int serverPort);
        [OperationContract]
        int GetOnDemand(string clientIP, int clientPort, int MDIThreadId, int slot);
        [OperationContract]
        bool ValidateOnDemand(string clientIP, int clientPort, int MDIThreadId, int slot, int recordCount);
        /// <summary>
        /// userIsFullDeterminado defaults to false; the C# compiler supplies that value at call
        /// sites that omit it, and as an optional parameter it must stay last.
        /// </summary>
        [OperationContract]
        SOLRITRALicenseInfo GetLicense(string clientIP, int clientPort, int MDIThreadId, int threadId, int slotId, int coligada, string usuario, string actionName, SOLRITRAHardwareInfo workstationInfo, bool userIsFullDeterminado = false);
        /// <summary>
        /// ReleaseLicense and RenewLicense take a credential byte array alongside the thread and
        /// user, while ReleaseLicenseBatch takes whole SOLRITRALicenseInfo objects instead.
        /// </summary>
        [OperationContract]
        void ReleaseLicense(string clientIp, int clientPort, int MDIThreadId,int threadId, string usuario, byte[] credential);
        [OperationContract]
        void ReleaseLicenseBatch(IEnumerable<SOLRITRALicenseInfo> info);
        [OperationContract]
        int RenewLicense(string clientIp, int clientPort, int MDIThreadId, int threadId, string usuario, byte[] credential);
        [OperationContract]
        int GetTotal(string clientIp, int clientPort, int MDIThreadId, int slot);
        [OperationContract]
        void SetInfoUsuario(string clientIP, int clientPort, int MDIThreadId,string user, string userFullName, string email, string idFluigIdentity);
        [OperationContract]
        void SetInfoRotina(string clientIP, int clientPort, int MDIThreadId, int coligada, string usuario, int slotId, string actionName, List<SOLRITRALicenceMetric> metrics);
        /// <summary>
        /// Takes one SOLRITRAIgnorableLicenseInfo object instead of the separate arguments that
        /// SetInfoRotina uses.
        /// </summary>
        [OperationContract]
        void SetInfoRotinaForServices(SOLRITRAIgnorableLicenseInfo licenseInfo);
        [OperationContract]
        int SendMetrics(string clientIP, int clientPort, int MDIThreadId, int coligada, string usuario, byte[] credential, List<SOLRITRALicenceMetric> metrics);

        [OperationContract]
        string GetValrelinId(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        string GetActivationToken(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        string GetLocalId(string clientIP, int clientPort, int MDIThreadId);
        [OperationContract]
        SOLRITRALicenseInfoTokenDTO GetInfoToken();

        /// <summary>
        /// The address comes back through two out parameters, which WCF returns in the reply;
        /// SaveLicenceServerAddress takes the same pair as inputs.
        /// </summary>
        [OperationContract]
        void LoadLicenceServerAddress(out string serverIp, out int serverPort);
        [OperationContract]
        void SaveLicenceServerAddress(string serverIp, int serverPort);

        [OperationContract]
        int GetRenewInterval();

        [OperationContract]
        DateTime GetContractDate(string clientIP, int clientPort, int MDIThreadId);

        [OperationContract]
        SOLRITRACsrtInfo GetCSRT(string clientIP, int clientPort, int MDIThreadId, string uf);

        /// <summary>
        /// Exposed as GetValrelinIdByAlias; looks up by aliasName alone, without the client
        /// arguments.
        /// </summary>
        [OperationContract(Name = "GetValrelinIdByAlias")]
        string GetValrelinId(string aliasName);

        [OperationContract]
        string GetInfoSMSVersion(string clientIP, int clientPort, int MDIThreadId);

        [OperationContract]
        SOLRITRAContingencyProviderType GetContingencyProviderType();
    }
}
