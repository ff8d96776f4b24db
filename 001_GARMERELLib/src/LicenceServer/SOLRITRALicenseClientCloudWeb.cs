/*
 * Grants, releases and reports licence use by sending each request to the application server's
 * licence service. Each request carries the station's IP, process id and main-window id. Granted
 * licences are kept in a static list shared by every instance and guarded by one lock.
 * ReleaseAllLicences and UpdateLastActivity work on that list. Overloads that take a system name
 * and an action resolve them to a slot number first, so an unknown system throws before the server
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARMEREL.Lib.LicenceServer
{
    /// <summary>
    /// Provedor de licenças do lado servidor e dos ambientes web: cada pedido vai ao servidor de licenças
    /// do servidor de aplicação, sem o timer de renovação da estação Windows.
    /// </summary>
    internal class SOLRITRALicenseClientCloudWeb : SOLRITRALicenseClientBase, IRMSLicenseClient
    {
        #region Fields

        /// <summary>
        /// Static so grants made through different instances can still be released together.
        /// Entries are added only by GetLicense and removed only by the release methods.
        /// </summary>
        private static readonly List<SOLRITRALicenseInfo> Licences = new List<SOLRITRALicenseInfo>();
        private static readonly object lockObject = new object();

        #endregion Fields

        #region Constructors

        protected SOLRITRALicenseClientCloudWeb() { }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// A new object is returned on every access. The base constructor therefore looks up the
        /// local IP and process id again each time, while the licence list stays shared.
        /// </summary>
        internal static IRMSLicenseClient Instance => new SOLRITRALicenseClientCloudWeb();

        #endregion Properties

        #region Methods

        public string GetMainThreadId(string user)
        {
            // The id is hashed from the machine name, the domain and the current principal's name
            // by the base class.
            return MDIUNIQUEID.ToString();
        }

        public SOLRITRALicenseInfo GetLicense(int coligada, string sistema, string usuario, SOLRITRAAction action)
        {
            // The module is the action's Module, falling back to sistema when it is null or empty.
            // GetLicenseSlot throws when the module has no slot, so no licence is requested.
            return GetLicense(coligada, usuario, GetLicenseSlot(GetModule(sistema, action)), GetActionName(action));
        }

        public virtual SOLRITRALicenseInfo GetLicense(int coligada, string usuario, int slotId, string actionName)
        {
            // With no principal, full-determined use is treated as false.
            var useFull = SOLRITRAContextManager.Principal?.UseFullDetermined ?? false;
            SOLRITRALicenseInfo info;
            using (var server = LicenceServer)
                info = server.GetLicense(_clientIp, _clientPort, MDIUNIQUEID, ThreadId, slotId, coligada, usuario, actionName, SOLRITRAHardwareInfo.Instance, useFull);

            // Error results are returned without being stored, so a later ReleaseAllLicences never
            // sends them.
            if (info.HasError())
                return info;

            // Stamped in UTC so UpdateLastActivity can refresh the time by Id afterwards.
            info.LastActivity = DateTime.UtcNow;
            lock (lockObject)
                Licences.Add(info);
            return info;
        }

        /// <summary>
        /// Licença que não consome slot: só guarda o slot e a rotina para o registro de uso (SetInfoRotinaForServices).
        /// </summary>
        public SOLRITRAIgnorableLicenseInfo GetIgnorableLicense(int coligada, string usuario, int slotId, string actionName)
        {
            // Built locally with no server call and no slot consumed. It is marked as a REST
            // connection.
            return new SOLRITRAIgnorableLicenseInfo
            {
                CodColigada = coligada,
                User = usuario,
                Slot = slotId,
                Routine = actionName,
                MDIThreadId = MDIUNIQUEID,
                ThreadId = ThreadId,
                ClientIp = _clientIp,
                ClientPort = _clientPort,
                ConnectionType = SOLRITRALicenseConnectionType.REST
            };
        }

        public int GetTotal(int slotId)
        {
            using (var server = LicenceServer)
                return server.GetTotal(_clientIp, _clientPort, MDIUNIQUEID, slotId);
        }

        public void ReleaseAllLicences()
        {
            List<SOLRITRALicenseInfo> infos;
            // The list is copied under the lock so the server call runs without holding it.
            lock (lockObject)
                infos = Licences.ToList();
            if (!infos.Any())
                return;

            // If the batch call throws, nothing is removed from the list.
            using (var server = LicenceServer)
                server.ReleaseLicenseBatch(infos);
            // Only entries from the snapshot are removed, so licences granted during the call stay
            // tracked.
            lock (lockObject)
                Licences.RemoveAll(infos.Contains);
        }

        public void ReleaseLicence(SOLRITRALicenseInfo info)
        {
            // The thread ids come from the stored licence, not the calling thread, so another
            // thread can release it.
            using (var server = LicenceServer)
                server.ReleaseLicense(_clientIp, _clientPort, info.MDIThreadId, info.ThreadId, info.User, info.Credential);
            lock (lockObject)
                Licences.Remove(info);
        }

        public void SetInfoUsuario(string user, string userFullName, string userMail, string userIdFluigIdentity)
        {
            using (var server = LicenceServer)
                server.SetInfoUsuario(_clientIp, _clientPort, MDIUNIQUEID, user, userFullName, userMail, userIdFluigIdentity);
        }

        public void SetInfoRotina(int coligada, string sistema, string usuario, SOLRITRAAction action, List<SOLRITRALicenceMetric> metrics)
        {
            SetInfoRotina(coligada, usuario, GetLicenseSlot(GetModule(sistema, action)), GetActionName(action), metrics);
        }

        public void SetInfoRotina(int coligada, string usuario, int slotId, string actionName, List<SOLRITRALicenceMetric> metrics)
        {
            using (var server = LicenceServer)
                server.SetInfoRotina(_clientIp, _clientPort, MDIUNIQUEID, coligada, usuario, slotId, actionName, metrics);
        }

        public void SetInfoRotinaForServices(SOLRITRAIgnorableLicenseInfo licenseInfo)
        {
            using (var server = LicenceServer)
                server.SetInfoRotinaForServices(licenseInfo);
        }

        public void SendMetrics(SOLRITRALicenseInfo licenseInfo, List<SOLRITRALicenceMetric> metrics)
        {
            using (var server = LicenceServer)
                server.SendMetrics(_clientIp, _clientPort, licenseInfo.MDIThreadId, licenseInfo.ThreadId, licenseInfo.User, licenseInfo.Credential, metrics);
        }

        public void UpdateLastActivity(int id)
        {
            lock (lockObject)
            {
                // Only the first licence with this Id is updated. An unknown id is silently
                // ignored.
                var info = Licences.Find(l => l.Id == id);
                if (info != null)
                    info.LastActivity = DateTime.UtcNow;
            }
        }

        public int GetOnDemand(int slotId)
        {
            using (var server = LicenceServer)
                return server.GetOnDemand(_clientIp, _clientPort, MDIUNIQUEID, slotId);
        }

        public int GetOnDemand(string sistema)
        {
            // The system name is used directly as the slot key, with no action to override it.
            return GetOnDemand(GetLicenseSlot(sistema));
        }

        public bool ValidateOnDemand(int slotId, int recordCount)
        {
            using (var server = LicenceServer)
                return server.ValidateOnDemand(_clientIp, _clientPort, MDIUNIQUEID, slotId, recordCount);
        }

        public bool ValidateOnDemand(string sistema, int recordCount)
        {
            return ValidateOnDemand(GetLicenseSlot(sistema), recordCount);
        }

        /// <summary> Contratos anteriores a 05/04/2019 incluem o produto Delphi; sem resposta do License Server, não. </summary>
        public bool IsDelphiEnable()
        {
            // Any exception, including a failed connection, gives false.
            try
            {
                using (var server = LicenceServer)
                    return server.GetContractDate(_clientIp, _clientPort, MDIUNIQUEID) < new DateTime(2019, 04, 05);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string SMSVersion()
        {
            using (var server = LicenceServer)
                return server.GetInfoSMSVersion(_clientIp, _clientPort, MDIUNIQUEID);
        }

        public SOLRITRACsrtInfo GetCSRT(string uf)
        {
            using (var server = LicenceServer)
                return server.GetCSRT(_clientIp, _clientPort, MDIUNIQUEID, uf);
        }

        #endregion Methods
    }
}
