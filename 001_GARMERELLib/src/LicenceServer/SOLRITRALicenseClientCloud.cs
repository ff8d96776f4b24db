/*
 * Client for the cloud license server that acquires licenses, keeps the successful ones in a
 * static list and renews them on a shared timer until they are released. Each server call opens
 * LicenceServer in a using block and passes the client ip and port plus a machine/user id.
 * GetLicense stores the license and starts the timer. The release methods remove licenses and stop
 * the timer once the list is empty. Timer_Elapsed renews recently active licenses, counts failed
 * renewals per license id, re-acquires or releases licenses, and after repeated failing passes
 * shows a message and ends the application through SystemAbort. The list, lock, timer and counters
 * are static, so every instance returned by Instance shares them.
 */
using Newtonsoft.Json;
using GARMEREL.Lib.Client;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Monitoring;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace GARMEREL.Lib.LicenceServer
{
    internal class SOLRITRALicenseClientCloud : SOLRITRALicenseClientBase, IRMSLicenseClient
    {
        #region Fields

        /// <summary>
        /// Licenses currently held. When ReleaseAllLicences passes this list itself, the RemoveAll
        /// in ReleaseLicenceBatch empties it.
        /// </summary>
        private static List<SOLRITRALicenseInfo> Licences = new();

        /// <summary>
        /// Guards Licences, the renewal pass and the release calls. Monitor locks are reentrant, so
        /// RenewLicence can lock again inside Timer_Elapsed.
        /// </summary>
        private static object lockObject = new();

        /// <summary>
        /// Both values are cached on first read and then kept for the life of the process.
        /// </summary>
        private static int? _notificationsPerCicle;
        private static int? _renewInterval;

        /// <summary>
        /// Consecutive negative renewal results, keyed by license Id. A positive result removes the
        /// entry.
        /// </summary>
        private static Dictionary<int, int> FailedCommunicationAttemptsPerLogin = new();

        /// <summary>
        /// Makes a timer callback that fires while a renewal pass is still running return at once.
        /// </summary>
        private static bool _licenseRenewing;

        /// <summary>
        /// Failing timer passes in a row. It is reset after each RenewLicence call that returns;
        /// the second failure shows a warning and the third calls SystemAbort.
        /// </summary>
        private static int socketErrorCount = 0;
        /// <summary>
        /// Makes SystemAbort show its error message only once per process.
        /// </summary>
        private static bool displayedErrorMensage = false;

        #endregion Fields
        /// <summary>
        /// Per-instance cache. Instance creates a new object on every access, so each instance asks
        /// the server for the contract date again.
        /// </summary>
        private bool? isDelphiEnabled;

        #region Constructors

        private SOLRITRALicenseClientCloud() { }

        #endregion Constructors

        #region Properties

        internal static IRMSLicenseClient Instance => new SOLRITRALicenseClientCloud();

        #endregion Properties

        #region Methods

        /// <summary>
        /// A null threadId falls back to the inherited ThreadId. Stamping LastActivity makes the
        /// timer treat a new license as active.
        /// </summary>
        private SOLRITRALicenseInfo GetLicenseFromServer(int coligada, string usuario, int slotId, string actionName, int? threadId = null)
        {
            var useFull = SOLRITRAContextManager.Principal.UseFullDetermined.GetValueOrDefault();
            using (LicenceServer)
            {
                var info = LicenceServer.GetLicense(_clientIp, _clientPort, CalcMDIUniqueId(usuario), threadId ?? ThreadId, slotId, coligada, usuario, actionName, SOLRITRAHardwareInfo.Instance, useFull);
                info.LastActivity = DateTime.UtcNow;
                return info;
            }
        }

        public string GetMainThreadId(string user)
        {
            return CalcMDIUniqueId(user).ToString();
        }

        public SOLRITRALicenseInfo GetLicense(int coligada, string sistema, string usuario, SOLRITRAAction action)
        {
            string module = GetModule(sistema, action);
            string actionName = GetActionName(action);
            int licenseSlot = GetLicenseSlot(module);
            return GetLicense(coligada, usuario, licenseSlot, actionName);
        }

        /// <summary>
        /// A license that comes back with an error is returned without being stored, so it is never
        /// renewed or released.
        /// </summary>
        public SOLRITRALicenseInfo GetLicense(int coligada, string usuario, int slotId, string actionName)
        {
            SOLRITRALicenseInfo info = GetLicenseFromServer(coligada, usuario, slotId, actionName);
            if (info.HasError())
                return info;

            lock (lockObject)
            {
                Licences.Add(info);
            }
            ActivateTimer();
            return info;
        }

        public int GetTotal(int slotId)
        {
            using (LicenceServer)
            {
                return LicenceServer.GetTotal(_clientIp, _clientPort, MDIUNIQUEID, slotId);
            }
        }

        public void ReleaseAllLicences()
        {
            ReleaseLicenceBatch(Licences);
        }

        /// <summary>
        /// The server release and the removal from Licences happen under one lock. DeActivateTimer
        /// only disposes the timer when no license is left.
        /// </summary>
        internal void ReleaseLicenceBatch(List<SOLRITRALicenseInfo> infos)
        {
            if (infos == null || !infos.Any())
                return;

            lock (lockObject)
            {
                using (LicenceServer)
                {
                    LicenceServer.ReleaseLicenseBatch(infos);
                }
                Licences.RemoveAll(item => infos.Contains(item));
                DeActivateTimer();
            }
        }

        public void ReleaseLicence(SOLRITRALicenseInfo info)
        {
            lock (lockObject)
            {
                using (LicenceServer)
                {
                    LicenceServer.ReleaseLicense(_clientIp, _clientPort, info.MDIThreadId, info.ThreadId, info.User, info.Credential);
                }
                Licences.Remove(info);
                DeActivateTimer();
            }
        }

        /// <summary>
        /// An unknown id is ignored. Refreshing LastActivity keeps the license inside the window
        /// that Timer_Elapsed renews.
        /// </summary>
        public void UpdateLastActivity(int id)
        {
            lock (lockObject)
            {
                SOLRITRALicenseInfo info = Licences.Find(l => l.Id == id);
                if (info != null)
                    info.LastActivity = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Hashes machine, domain and user with MD5, then sums each byte times 256*(i+1). For
        /// example, leading bytes 0x01 and 0x02 add 256 + 1024 = 1280. The largest possible sum is
        /// 255*256*136 = 8,878,080, so it fits in an int, and the same machine, domain and user
        /// always give the same id.
        /// </summary>
        private int CalcMDIUniqueId(string user)
        {
            var hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(CLIENTMACHINE + DOMAIN + user));

            var sum = 0;
            for (var i = 0; i < hash.Length; i++)
                sum += hash[i] * (0x100 * (i + 1));

            return sum;
        }

        /// <summary>
        /// The server call runs under lockObject, so it cannot overlap a release or another
        /// renewal.
        /// </summary>
        private int RenewLicence(SOLRITRALicenseInfo info)
        {
            lock (lockObject)
            {
                using (LicenceServer)
                {
                    return LicenceServer.RenewLicense(_clientIp, _clientPort, info.MDIThreadId, info.ThreadId, info.User, info.Credential);
                }
            }
        }

        public void SetInfoUsuario(string user, string userFullName, string userMail, string userIdFluigIdentity)
        {
            using (LicenceServer)
            {
                LicenceServer.SetInfoUsuario(_clientIp, _clientPort, MDIUNIQUEID, user, userFullName, userMail, userIdFluigIdentity);
            }
        }

        public void SetInfoRotina(int coligada, string sistema, string usuario, SOLRITRAAction action, List<SOLRITRALicenceMetric> metrics)
        {
            string module = GetModule(sistema, action);
            string actionName = GetActionName(action);
            int licenseSlot = GetLicenseSlot(module);
            SetInfoRotina(coligada, usuario, licenseSlot, actionName, metrics);
        }

        public void SetInfoRotina(int coligada, string usuario, int slotId, string actionName, List<SOLRITRALicenceMetric> metrics)
        {
            using (LicenceServer)
            {
                LicenceServer.SetInfoRotina(_clientIp, _clientPort, MDIUNIQUEID, coligada, usuario, slotId, actionName, metrics);
            }
        }

        public int GetOnDemand(int slotId)
        {
            using (LicenceServer)
            {
                return LicenceServer.GetOnDemand(_clientIp, _clientPort, MDIUNIQUEID, slotId);
            }
        }

        public int GetOnDemand(string sistema)
        {
            int licenseSlot = GetLicenseSlot(sistema);
            return GetOnDemand(licenseSlot);
        }

        public bool ValidateOnDemand(int slotId, int recordCount)
        {
            using (LicenceServer)
            {
                return LicenceServer.ValidateOnDemand(_clientIp, _clientPort, MDIUNIQUEID, slotId, recordCount);
            }
        }

        public bool ValidateOnDemand(string sistema, int recordCount)
        {
            int licenseSlot = GetLicenseSlot(sistema);
            return ValidateOnDemand(licenseSlot, recordCount);
        }

        /// <summary>
        /// The first call asks the server for the contract date and caches whether it is earlier
        /// than the fixed cutoff. Any failure caches true.
        /// </summary>
        public bool IsDelphiEnable()
        {
            if (!isDelphiEnabled.HasValue)
            {
                try
                {
                    using (LicenceServer)
                    {
                        var licenseDate = LicenceServer.GetContractDate(_clientIp, _clientPort, MDIUNIQUEID);
                        isDelphiEnabled = licenseDate < new DateTime(2019, 04, 05);
                    }
                }
                catch
                {
                    isDelphiEnabled = true;
                }
            }
            return isDelphiEnabled.Value;
        }

        public SOLRITRACsrtInfo GetCSRT(string uf)
        {
            using (LicenceServer)
                return LicenceServer.GetCSRT(_clientIp, _clientPort, MDIUNIQUEID, uf);
        }

        /// <summary>
        /// Returns an empty string when the call fails; the exception message goes to Trace.
        /// </summary>
        public string SMSVersion()
        {
            string version = string.Empty;
            try
            {
                using (LicenceServer)
                {
                    version = LicenceServer.GetInfoSMSVersion(_clientIp, _clientPort, MDIUNIQUEID);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
            }

            return version;
        }

        public void SendMetrics(SOLRITRALicenseInfo licenseInfo, List<SOLRITRALicenceMetric> metrics)
        {
            using (LicenceServer)
            {
                LicenceServer.SendMetrics(_clientIp, _clientPort,
                    licenseInfo.MDIThreadId, licenseInfo.ThreadId, licenseInfo.User, licenseInfo.Credential,
                    metrics);
            }
        }
        /// <summary>
        /// This client has no ignorable licenses, so both methods throw.
        /// </summary>
        public SOLRITRAIgnorableLicenseInfo GetIgnorableLicense(int coligada, string usuario, int slotId, string actionName)
        {
            throw new NotSupportedException();
        }

        public void SetInfoRotinaForServices(SOLRITRAIgnorableLicenseInfo licenseInfo)
        {
            throw new NotSupportedException();
        }

        private int NotificationsPerCicle
        {
            get
            {
                if (!_notificationsPerCicle.HasValue)
                    _notificationsPerCicle = SOLRITRABroker.GetLicenceServerNotificationsPerCicle();

                return _notificationsPerCicle.Value;
            }
        }

        /// <summary>
        /// Used in milliseconds, both as the activity window and as the base of the timer period,
        /// and fetched from the server only once.
        /// </summary>
        private int RenewInterval
        {
            get
            {
                if (!_renewInterval.HasValue)
                {
                    using (LicenceServer)
                    {
                        _renewInterval = LicenceServer.GetRenewInterval();
                    }
                }

                return _renewInterval.Value;
            }
        }

        #endregion Methods

        #region Timer

        private static System.Threading.Timer Timer;

        /// <summary>
        /// Period = RenewInterval / NotificationsPerCicle with integer division. For example,
        /// 600000 / 3 gives 200000 ms. Due time 0 runs the first pass at once.
        /// </summary>
        private void ActivateTimer()
        {
            if (Timer == null)
            {
                var interval = RenewInterval / NotificationsPerCicle;
                Timer = new System.Threading.Timer(Timer_Elapsed, null, 0, interval);
                SOLRITRATracklog.Debug(
                    LogOption.Both,
                        TargetLog.RmLib.LicenseServer.Others,
                            "Intervalo de tempo para chamar o Timer_Elapsed, interval:'{interval}'}",
                                new { interval });
            }
        }
        /// <summary>
        /// Leaves the timer running while any license is held.
        /// </summary>
        private void DeActivateTimer()
        {
            if (Licences != null)
            {
                if (Licences.Any())
                    return;
            }
            if (Timer != null)
            {
                Timer.Dispose();
                Timer = null;
            }
        }

        private void Timer_Elapsed(object state)
        {
            if (!SOLRITRAContextManager.IsAuthenticated())
                return;

            if (_licenseRenewing)
                return;

            try
            {
                _licenseRenewing = true;
                int RetCode = 0;
                // Licenses to release, collected under the lock and released after it is left.
                var infos = new List<SOLRITRALicenseInfo>();
                lock (lockObject)
                {
                    foreach (SOLRITRALicenseInfo info in Licences.ToList())
                    {
                        // In the WebServices environment every license is renewed. Elsewhere, only
                        // licenses active within the last RenewInterval ms are renewed, and idle
                        // ones fall to the else branch and are released.
                        if (SOLRITRASession.Context.Environment == SOLRITRAEnvironment.WebServices || info.LastActivity >= DateTime.UtcNow.AddMilliseconds(-RenewInterval))
                        {
                            try
                            {
                                RetCode = RenewLicence(info);
                            }
                            catch (Exception ex)
                            {
                                SOLRITRATracklog.Error
                                    (
                                    LogOption.Both,
                                    TargetLog.RmLib.LicenseServer.Renew,
                                    "Ocorreu um erro no RenewLicence",
                                    ex
                                    );

                                // Rethrowing ends the whole pass in the outer catch: later
                                // licenses are skipped, and nothing collected in infos is
                                // released.
                                throw;
                            }

                            socketErrorCount = 0;
                            // A positive code counts as success, and a zero code changes nothing.
                            if (RetCode > 0)
                            {
                                info.LastActivity = DateTime.UtcNow;
                                if (FailedCommunicationAttemptsPerLogin.ContainsKey(info.Id))
                                {
                                    FailedCommunicationAttemptsPerLogin.Remove(info.Id);
                                }
                            }

                            // The first negative code stores 1 and later ones add 1. Once the
                            // count passes NotificationsPerCicle (with 3, on the fourth failure),
                            // the license is re-acquired when the code is -12 and queued for
                            // release otherwise.
                            if (RetCode < 0)
                            {
                                if (FailedCommunicationAttemptsPerLogin.ContainsKey(info.Id))
                                {
                                    var fail = FailedCommunicationAttemptsPerLogin[info.Id] + 1;
                                    if (fail > NotificationsPerCicle)
                                    {
                                        FailedCommunicationAttemptsPerLogin.Remove(info.Id);
                                        if (RetCode == -12)
                                        {
                                            try
                                            {
                                                // Re-acquires with the same company, user, slot,
                                                // routine and thread id. The new credential and
                                                // unique id are copied into the existing object, so
                                                // the entry in Licences stays the same.
                                                SOLRITRALicenseInfo newInfo = GetLicenseFromServer(info.CodColigada, info.User, info.Slot, info.Routine, info.ThreadId);

                                                if (newInfo.HasError())
                                                {
                                                    SystemAbort(string.Format(Resources.SLibInfoLSCantReconsumeLicense, newInfo.Error.ErrorCode, newInfo.Error.Message));
                                                }

                                                info.Credential = newInfo.Credential;
                                                info.UniqueId = newInfo.UniqueId;

                                                // Returning here ends the pass: licenses later in
                                                // the snapshot are not checked, and licenses already
                                                // queued are not released until a later tick. The
                                                // finally block still clears the flag.
                                                return;
                                            }
                                            catch (Exception ex)
                                            {
                                                SOLRITRATracklog.Error
                                                    (
                                                    LogOption.Both,
                                                    TargetLog.RmLib.LicenseServer.Renew,
                                                    "Ocorreu um erro no GetLicenseFromServer",
                                                    ex
                                                    );

                                                throw;
                                            }
                                        }

                                        infos.Add(info);
                                    }
                                    FailedCommunicationAttemptsPerLogin[info.Id] = fail;
                                }
                                else
                                {
                                    FailedCommunicationAttemptsPerLogin.Add(info.Id, 1);
                                }
                            }
                        }
                        else
                        {
                            // An idle license loses its failure count and is queued for release.
                            if (FailedCommunicationAttemptsPerLogin.ContainsKey(info.Id))
                            {
                                FailedCommunicationAttemptsPerLogin.Remove(info.Id);
                            }
                            infos.Add(info);
                        }
                    }
                }

                SOLRITRATracklog.Debug(
                    LogOption.Both,
                        TargetLog.RmLib.LicenseServer.Others,
                            "Quantidade de licenças que serão liberadas, licenças:'{count}'}",
                                new { count = infos.Count });

                try
                {
                    // Takes lockObject again, removes the released licenses from Licences and
                    // stops the timer if none remain.
                    ReleaseLicenceBatch(infos);
                }
                catch (Exception ex)
                {
                    SOLRITRATracklog.Error
                        (
                        LogOption.Both,
                        TargetLog.RmLib.LicenseServer.Renew,
                        "Ocorreu um erro no ReleaseLicence",
                        ex
                        );

                    throw;
                }
            }
            catch (Exception ex)
            {
                _licenseRenewing = false;

                // Only an inner SocketException takes the communication branch, which warns on the
                // second failing pass and aborts on the third. Any other exception aborts on the
                // third with a logged message.
                var socketException = ex.InnerException as SocketException;

                if (socketException != null)
                {
                    SOLRITRATracklog.Error
                        (
                        LogOption.Both,
                        TargetLog.RmLib.LicenseServer.Renew,
                        "Ocorreu um erro na comunicação com o LS ao renovar a licença",
                        socketException
                        );

                    socketErrorCount++;

                    if (socketErrorCount == 2)
                        SOLRITRAMessage.ShowWarning(Resources.SLibInfoLSSocketWarning);

                    if (socketErrorCount >= 3)
                        SystemAbort(Resources.SLibInfoLSSocketError);
                }
                else
                {
                    socketErrorCount++;
                    if (socketErrorCount >= 3)
                    {
                        SOLRITRATracklog.Error
                        (
                        LogOption.Both,
                        TargetLog.RmLib.LicenseServer.Renew,
                        "O sistema foi abortado por falta de conexão com o LS após 3 tentativas",
                        ex
                        );

                        SOLRITRASnowden.Write("#LS - O sistema foi abortado por falta de conexão com o LS após 3 tentativas", SOLRITRAException.GetExceptionText(ex));
                        SystemAbort(string.Format(Resources.S_buerrorToRenew, SOLRITRAException.GetInnerMessages(ex)));
                    }
                }
            }
            finally
            {
                _licenseRenewing = false;
            }
        }

        /// <summary>
        /// Outside PortalWeb this ends the Windows Forms message loop and the application. In
        /// PortalWeb it calls ExecDelphiMethod with 1000 and an empty string instead.
        /// </summary>
        private void SystemAbort(string errorMessage)
        {
            if (!displayedErrorMensage)
            {
                displayedErrorMensage = true;
                SOLRITRAMessage.ShowError(errorMessage);
            }
            if (SOLRITRASession.Context.Environment != SOLRITRAEnvironment.PortalWeb)
            {
                Application.ExitThread();
                Application.Exit();
            }
            else
            {
                SOLRITRADelphiInterop.ExecDelphiMethod(1000, string.Empty);
            }
        }
        #endregion Timer
    }
}
