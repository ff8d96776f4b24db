/*
 * Wraps the Fluig workflow and colleague SOAP services. GetParamsFluig fills a SOLRITRAFluigConfig
 * from cached global parameters, decrypts the admin password and checks the login once per cache
 * key. The other methods need that populated config, because each remote call authenticates with
 * its admin name and password. Each query method applies the same preamble: a company id of zero
 * or less falls back to the config's id, and a non-empty colleague id replaces the user id;
 * otherwise the user id is resolved through the integration server. GetCardDataAndState combines
 * active states, card data and process history into a single result.
 */
using System;
using System.Collections.Generic;
using System.Net;

using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Criptografia;

using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Server.FluigWorkflowService;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAFluigMod : SOLRITRAModule
    {
        /// <summary>
        /// Used only by GetParamsFluig to decrypt the stored Fluig admin password.
        /// </summary>
        private SOLRITRACriptografia cript = new SOLRITRACriptografia();

        /// <summary>
        /// Builds a client proxy for the workflow engine endpoint. The caller owns the returned
        /// service and disposes of it, as the using blocks below do.
        /// </summary>
        public GARMEREL.Lib.Server.FluigWorkflowService.WorkflowEngineServiceService
            GetService(int codColigada, SOLRITRAFluigConfig fluigConfig)
        {
            string address = fluigConfig.FluigServerAddress;

            // Normalizes the base address so the relative path joins cleanly. For example, "srv"
            // becomes "srv/" and then "srv/webdesk/WorkflowEngineService"; an address already
            // ending in "/" is not given a second slash.
            if (!address.EndsWith("/"))
                address += "/";

            FluigWorkflowService.WorkflowEngineServiceService svc =
                new FluigWorkflowService.WorkflowEngineServiceService();
            svc.Proxy = GetProxy(codColigada);

            svc.Url = String.Format("{0}webdesk/WorkflowEngineService", address);
            return svc;
        }

        /// <summary>
        /// Returns the operating system's proxy settings carrying the current process's default
        /// network credentials, so SOAP calls pass through an authenticating proxy as the running
        /// account.
        /// </summary>
        public static System.Net.IWebProxy GetProxy(int codColigada)
        {
            IWebProxy p = WebRequest.GetSystemWebProxy();
            p.Credentials = CredentialCache.DefaultNetworkCredentials;
            return p;
        }

        /// <summary>
        /// Busca os estados ativos para o usuário do colleagueID para uma determinada solicitacao
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="instanceId"></param>
        /// <param name="userId"></param>
        /// <param name="fluigConfig"></param>
        /// <returns></returns>
        public List<int> GetActiveStatesColleagueID(int companyId, int instanceId, string colleagueID, string userId, SOLRITRAFluigConfig fluigConfig)
        {
            List<int> result = new List<int>();

            #region 001_OBTENHO O NUMERO DA COLIGADA

            // Zero and negative ids both count as "not given" and take the configured Fluig
            // company id.
            if (!(companyId > 0))
                companyId = fluigConfig.FluigCompanyId;

            #endregion 001_OBTENHO O NUMERO DA COLIGADA

            #region 002_OBTENHO O CODIGO DO COLEAGUE

            // An explicit colleague id wins, and the userId argument is then ignored. Otherwise
            // the RM user id is mapped to a Fluig colleague id by the integration server, which is
            // disposed of as soon as the lookup ends.
            if (string.IsNullOrEmpty(colleagueID))
            {
                using (IRMSFluigIntegrationServer fluigInt = SOLRITRABroker.CreateServer<IRMSFluigIntegrationServer>("SOLRITRAFluigIntegrationServer"))
                {
                    userId = fluigInt.GetColleagueID(fluigConfig, companyId, userId);
                }
            }
            else
            {
                userId = colleagueID;
            }

            #endregion 002_OBTENHO O CODIGO DO COLEAGUE

            #region 003_OBTENHO AS ATIVIDADES DO USUÁRIO

            using (WorkflowEngineServiceService svcWorkflowEngine = GetService(companyId, fluigConfig))
            {
                int?[] states = svcWorkflowEngine.getAllActiveStates(
                    fluigConfig.FluigAdmUserName,
                    fluigConfig.FluigAdmUserPassword,
                    companyId, userId, instanceId);

                // Null entries in the service's answer are dropped, so the list holds only real
                // state numbers and may be empty.
                foreach (int? item in states)
                    if (item.HasValue)
                        result.Add(item.Value);
            }

            #endregion 003_OBTENHO AS ATIVIDADES DO USUÁRIO

            return result;
        }

        /// <summary>
        /// Método para obter os parâmetros de configuração do Fluig
        /// </summary>
        /// <returns>Retornar informações de parâmetros</returns>
        public SOLRITRAFluigConfig GetParamsFluig(SOLRITRAFluigConfig fluigConfig)
        {
            // A null argument is replaced by a fresh config, so the method always returns a
            // non-null object.
            if (fluigConfig is null)
                fluigConfig = new SOLRITRAFluigConfig();

            // Parameters are loaded and validated only when no server address is set. A config
            // that already has an address is returned unchanged and is neither checked nor logged
            // in.
            if (String.IsNullOrEmpty(fluigConfig.FluigServerAddress))
            {
                IGParamsModule GParamsModule = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
                GParamsModule.SetDbServices(DBS, null);

                #region Configurações do Fluig

                if (!string.IsNullOrEmpty(GParamsModule.CachedGParams.Fluigserverurl))
                    fluigConfig.FluigServerAddress = GParamsModule.CachedGParams.Fluigserverurl;

                // A missing company id parameter defaults to 1.
                if (!string.IsNullOrEmpty(GParamsModule.CachedGParams.Fluigidempresa))
                    fluigConfig.FluigCompanyId = SOLRITRAConvert.ToInt32(GParamsModule.CachedGParams.Fluigidempresa);
                else
                    fluigConfig.FluigCompanyId = 1;

                if (!string.IsNullOrEmpty(GParamsModule.CachedGParams.Fluigusuario))
                    fluigConfig.FluigAdmUserName = GParamsModule.CachedGParams.Fluigusuario;

                if (!string.IsNullOrEmpty(GParamsModule.CachedGParams.Fluigsenha))
                {
                    var testFluigPwd = GParamsModule.CachedGParams.Fluigsenha;
                    // When the stored value contains the "<|=" marker, the first three characters
                    // are removed before decryption. The check looks for the marker anywhere in
                    // the value, but the removal always takes the leading three characters.
                    if (GParamsModule.CachedGParams.Fluigsenha.Contains("<|="))
                    {
                        testFluigPwd = GParamsModule.CachedGParams.Fluigsenha.ToString().Substring(3);
                    }
                    fluigConfig.FluigAdmUserPassword = cript.Decrypt(testFluigPwd, "RMFLUIG");
                }

                // All three values are required after loading; if any one is still empty, the
                // method fails before any network call is made.
                if ((string.IsNullOrEmpty(fluigConfig.FluigServerAddress)) ||
                    (string.IsNullOrEmpty(fluigConfig.FluigAdmUserName)) ||
                    (string.IsNullOrEmpty(fluigConfig.FluigAdmUserPassword)))

                {
                    throw new SOLRITRAApplicationException(GARMEREL.Lib.Server.Properties.Resources.SLibValidFluigConfigNotSet);
                }

                #endregion Configurações do Fluig

                #region Validar usuário administrador do Fluig

                // A successful login is remembered under a key built from address, user and
                // password. Changing any of the three forces a new check. A cache miss reads as
                // false, so the check runs again.
                string cacheKey = GetCacheKey(fluigConfig);
                if (!CacheService.MemoryCache.Get<bool>(cacheKey))
                {
                    using (ECMColleagueService.ECMColleagueServiceService svc = GetServiceColleague(fluigConfig.FluigCompanyId, fluigConfig))
                    {
                        try
                        {
                            // The call's return value is not used; it serves only as a credential
                            // test. Only success is cached, so a failed login is retried on the
                            // next call. Any exception is rethrown as an application error that
                            // carries the original message.
                            svc.getColleagueByLogin(fluigConfig.FluigAdmUserName, fluigConfig.FluigAdmUserPassword);
                            CacheService.MemoryCache.Put(cacheKey, true);
                        }
                        catch (Exception ex)
                        {
                            throw new SOLRITRAApplicationException(
                                String.Format(GARMEREL.Lib.Server.Properties.Resources.SLibValidFluigConfigWrong,
                                    ex.Message));
                        }
                    }
                }

                #endregion Validar usuário administrador do Fluig
            }

            return fluigConfig;
        }

        /// <summary>
        /// Método para montar a chave de cache para a ConfigFluig
        /// </summary>
        /// <param name="fluigConfig"></param>
        /// <returns></returns>
        private string GetCacheKey(SOLRITRAFluigConfig fluigConfig)
        {
            // Joins the three values with "|". For example, address "a", user "b" and password "c"
            // give the key "a|b|c".
            return string.Join("|", new string[] { fluigConfig.FluigServerAddress, fluigConfig.FluigAdmUserName, fluigConfig.FluigAdmUserPassword });
        }

        /// <summary>
        /// Same address normalization as GetService, but for the colleague service endpoint,
        /// "webdesk/ECMColleagueService".
        /// </summary>
        private GARMEREL.Lib.Server.ECMColleagueService.ECMColleagueServiceService
            GetServiceColleague(int codColigada, SOLRITRAFluigConfig fluigConfig)
        {
            string address = fluigConfig.FluigServerAddress;

            if (!address.EndsWith("/"))
                address += "/";

            ECMColleagueService.ECMColleagueServiceService svc =
                new ECMColleagueService.ECMColleagueServiceService();
            svc.Proxy = GetProxy(codColigada);

            svc.Url = String.Format("{0}webdesk/ECMColleagueService", address);
            return svc;
        }

        /// <summary>
        /// Busca os dados da instância do Fluig e os estados ativos de um usuário
        /// </summary>
        /// <param name="fluigConfig"></param>
        /// <param name="companyId"></param>
        /// <param name="processInstanceId"></param>
        /// <param name="colleagueID"></param>
        /// <param name="userId"></param>
        /// <param name="estadoFinal"></param>
        /// <returns></returns>
        public Tuple<string[][], List<int>> GetCardDataAndState(SOLRITRAFluigConfig fluigConfig, int companyId, int processInstanceId,
            string colleagueID, string userId, bool estadoFinal)
        {
            #region 001_OBTENHO O NUMERO DA COLIGADA

            if (!(companyId > 0))
                companyId = fluigConfig.FluigCompanyId;

            #endregion 001_OBTENHO O NUMERO DA COLIGADA

            List<int> result = new List<int>();

            #region 002_OBTENHO O CODIGO DO COLEAGUE

            if (string.IsNullOrEmpty(colleagueID))
            {
                using (IRMSFluigIntegrationServer fluigInt = SOLRITRABroker.CreateServer<IRMSFluigIntegrationServer>("SOLRITRAFluigIntegrationServer"))
                {
                    userId = fluigInt.GetColleagueID(fluigConfig, companyId, userId);
                }
            }
            else
            {
                userId = colleagueID;
            }

            #endregion 002_OBTENHO O CODIGO DO COLEAGUE

            #region 003_OBTENHO AS ATIVIDADES DO USUÁRIO

            // The workflow client is built by a separate module instance created through
            // CreateModule rather than by this object, and it is disposed of when the method
            // returns.
            GARMEREL.Lib.Server.SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>();
            using (WorkflowEngineServiceService svcWorkflowEngine = fluigMod.GetService(companyId, fluigConfig))
            {
                string[][] cardData = new string[0][];
                // With estadoFinal false, the active states are requested. With estadoFinal true,
                // card data is requested instead, and the state list stays empty, so the history
                // fallback below always runs in that case.
                if (!estadoFinal)
                {
                    int?[] states = svcWorkflowEngine.getAllActiveStates(
                        fluigConfig.FluigAdmUserName,
                        fluigConfig.FluigAdmUserPassword,
                        companyId, userId, processInstanceId);

                    foreach (int? item in states)
                        if (item.HasValue)
                            result.Add(item.Value);
                }
                else
                {
                    cardData = svcWorkflowEngine.getInstanceCardData(
                        fluigConfig.FluigAdmUserName,
                        fluigConfig.FluigAdmUserPassword,
                        companyId, userId, processInstanceId);
                }

                #endregion 003_OBTENHO AS ATIVIDADES DO USUÁRIO

                // When no active state was found, the state comes from the first history entry,
                // using the same open client. For example, if the first entry has StateSequence 5
                // and its first task has Status 4, the result stays empty. With any other status,
                // or with no tasks, the result is [5]. An empty history also leaves the result
                // empty.
                if (result.Count == 0)
                {
                    // The original colleagueID is passed along with the already resolved userId.
                    // With an empty colleagueID, the callee resolves the id again from that
                    // userId.
                    List<SOLRITRAFluigWorkHistory> ListaHistorico = GetHistoriesColleagueID(fluigConfig, 
                        companyId, processInstanceId, colleagueID, svcWorkflowEngine, userId);
                    
                    if (ListaHistorico.Count > 0)
                    {
                        if (ListaHistorico[0].Tasks.Count > 0)
                        {
                            if (ListaHistorico[0].Tasks[0].Status != 4)
                                result.Add(ListaHistorico[0].StateSequence);
                        }
                        else
                            result.Add(ListaHistorico[0].StateSequence);
                    }
                }
                return new Tuple<string[][], List<int>>(cardData, result);
            }
        }

        /// <summary>
        /// Busca o histórico da instância do Fluig
        /// </summary>
        /// <param name="fluigConfig"></param>
        /// <param name="companyId"></param>
        /// <param name="processInstanceId"></param>
        /// <param name="colleagueID"></param>
        /// <param name="service"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public List<SOLRITRAFluigWorkHistory> GetHistoriesColleagueID(SOLRITRAFluigConfig fluigConfig, int companyId, int processInstanceId,
            string colleagueID, WorkflowEngineServiceService service, string userId = null)
        {
            #region 001_OBTENHO O NUMERO DA COLIGADA

            if (!(companyId > 0))
                companyId = fluigConfig.FluigCompanyId;

            #endregion 001_OBTENHO O NUMERO DA COLIGADA

            #region 002_OBTENHO O CODIGO DO COLEAGUE

            if (string.IsNullOrEmpty(colleagueID))
            {
                using (IRMSFluigIntegrationServer fluigInt = SOLRITRABroker.CreateServer<IRMSFluigIntegrationServer>("SOLRITRAFluigIntegrationServer"))
                {
                    userId = fluigInt.GetColleagueID(fluigConfig, companyId, userId);
                }
            }
            else
            {
                userId = colleagueID;
            }

            #endregion 002_OBTENHO O CODIGO DO COLEAGUE

            #region 003_OBTENHO AS ATIVIDADES DO USUÁRIO

            List<SOLRITRAFluigWorkHistory> result = new List<SOLRITRAFluigWorkHistory>();

            SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>();
            if (service is null)
                service = fluigMod.GetService(companyId, fluigConfig);

            processHistoryDto[] historico = service.getHistories(
                fluigConfig.FluigAdmUserName,
                fluigConfig.FluigAdmUserPassword,
                companyId, userId, processInstanceId);

            // A null answer from the service yields an empty list, not an exception.
            if (historico is not null)
            {
                foreach (processHistoryDto item in historico)
                {
                    // Copies each history field one to one from the SOAP object, with no
                    // conversion.
                    SOLRITRAFluigWorkHistory fw = new SOLRITRAFluigWorkHistory();
                    fw.Active = item.active;
                    fw.CompanyId = item.companyId;
                    fw.ConversionSequence = item.conversionSequence;
                    fw.IsReturn = item.isReturn;
                    fw.LabelActivity = item.labelActivity;
                    fw.LabelLink = item.labelLink;
                    fw.MovementDate = item.movementDate;
                    fw.MovementHour = item.movementHour;
                    fw.MovementSequence = item.movementSequence;
                    fw.PreviousMovementSequence = item.previousMovementSequence;
                    fw.ProcessInstanceId = item.processInstanceId;
                    fw.StateSequence = item.stateSequence;
                    fw.SubProcessId = item.subProcessId;
                    fw.ThreadSequence = item.threadSequence;

                    // Atividades
                    if (item.tasks is not null)
                    {
                        foreach (processTaskDto atividade in item.tasks)
                        {
                            SOLRITRAFluigWorkHistoryTask fwTask = new SOLRITRAFluigWorkHistoryTask();

                            fwTask.Active = atividade.active;
                            fwTask.CanCurrentUserTakeTask = atividade.canCurrentUserTakeTask;
                            fwTask.ChoosedColleagueId = atividade.choosedColleagueId;
                            fwTask.ChoosedSequence = atividade.choosedSequence;
                            fwTask.ColleagueId = atividade.colleagueId;
                            fwTask.ColleagueName = atividade.colleagueName;
                            fwTask.CompanyId = atividade.companyId;
                            fwTask.CompleteColleagueId = atividade.completeColleagueId;
                            fwTask.CompleteType = atividade.completeType;
                            fwTask.DeadlineText = atividade.deadlineText;
                            // The SOAP property names are spelled "histor..." and are mapped onto
                            // the History... properties.
                            fwTask.HistoryCompleteColleague = atividade.historCompleteColleague;
                            fwTask.HistoryTaskObservation = atividade.historTaskObservation;
                            fwTask.MovementSequence = atividade.movementSequence;
                            fwTask.ProcessInstanceId = atividade.processInstanceId;
                            fwTask.Status = atividade.status;
                            fwTask.StatusConsult = atividade.statusConsult;
                            fwTask.TaskCompletionDate = atividade.taskCompletionDate;
                            fwTask.TaskCompletionHour = atividade.taskCompletionHour;
                            fwTask.TaskObservation = atividade.taskObservation;
                            fwTask.TaskSigned = atividade.taskSigned;
                            fwTask.TransferredSequence = atividade.transferredSequence;

                            fw.Tasks.Add(fwTask);
                        }
                    }

                    result.Add(fw);
                }
            }

            #endregion 003_OBTENHO AS ATIVIDADES DO USUÁRIO

            return result;
        }
    }
}
