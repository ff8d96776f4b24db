/*
 * Forwards workflow and dataset operations to a remote workflow engine through generated service
 * clients (WorkflowEngineServiceService and ECMDatasetServiceService). Each public method converts
 * local parameter objects into the service DTOs and turns the replies back into local types. Most
 * methods follow the same path. Config resolves the configuration and the company id, then Service
 * builds a client for that company. Colleague maps the local user to a colleague id, and the call
 * is made with the administrator credentials from the configuration. The helper module and the
 * integration server are created for each call and disposed right after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GARMEREL.Lib;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Server.ECMDatasetService;
using GARMEREL.Lib.Server.FluigWorkflowService;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Servidor do Fluig: repassa as operações de processos (WorkflowEngineService) e de datasets (ECMDatasetService)
    /// ao webdesk do Fluig configurado em GPARAMS (SOLRITRAFluigMod.GetParamsFluig), com o usuário administrador e o
    /// colaborador do Fluig ligado ao usuário do RM (SOLRITRAFluigIntegrationServer).
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAFluigServer : SOLRITRAServer, IRMSFluigServer
    {
        #region Apoio
        /// <summary>
        /// Every public method calls this first, and InitServer runs only here. The company id is
        /// taken by ref so that later steps in the same method see the resolved value. A caller
        /// passing 0 ends up using config.FluigCompanyId for the client, the colleague lookup and
        /// the service call.
        /// </summary>
        private SOLRITRAFluigConfig Config(ref int companyId)
        {
            InitServer();
            using (SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>())
            {
                // GetParamsFluig is called with null, so every call reads the same configuration,
                // whatever the company.
                SOLRITRAFluigConfig config = fluigMod.GetParamsFluig(null);
                // The negated test replaces zero and negative ids alike; any positive id passed by
                // the caller is kept.
                if (!(companyId > 0))
                    companyId = config.FluigCompanyId;
                return config;
            }
        }

        /// <summary>
        /// The module is disposed as soon as it returns the client. The client itself is disposed
        /// by the caller's using block, so callers must wrap it.
        /// </summary>
        private WorkflowEngineServiceService Service(int companyId, SOLRITRAFluigConfig config)
        {
            using (SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>())
                return fluigMod.GetService(companyId, config);
        }

        /// <summary>Colaborador do Fluig do usuário do RM; sem usuário, o colaborador do administrador do Fluig (GetColleagueID).</summary>
        private string Colleague(SOLRITRAFluigConfig config, int companyId, string userId)
        {
            // A new integration server is created through the broker by name on every lookup. One
            // public call can therefore hold both a service client and an integration server open
            // at once.
            using (IRMSFluigIntegrationServer fluigInt = SOLRITRABroker.CreateServer<IRMSFluigIntegrationServer>("SOLRITRAFluigIntegrationServer"))
                return fluigInt.GetColleagueID(config, companyId, userId);
        }

        /// <summary>
        /// Each attachment becomes a DTO flagged as new, holding one inner entry marked principal
        /// with the same file name and the raw data. A null list yields null rather than an empty
        /// array, and that null is passed straight to the service.
        /// </summary>
        private static processAttachmentDto[] Attachments(List<SOLRITRAFluigProcessAttachment> attachment)
        {
            return attachment?.Select(a => new processAttachmentDto
            {
                fileName = a.FileName, description = a.Description, newAttach = true,
                attachments = new[] { new attachment { fileName = a.FileName, filecontent = a.Data, principal = true } }
            }).ToArray();
        }

        /// <summary>
        /// Copies the appointment fields one to one. A null list again yields null.
        /// </summary>
        private static processTaskAppointmentDto[] Appointments(List<SOLRITRAFluigProcessTaskAppointment> appointment)
        {
            return appointment?.Select(a => new processTaskAppointmentDto
            {
                appointmentDate = a.AppointmentDate, appointmentSeconds = a.AppointmentSeconds, appointmentSequence = a.AppointmentSequence,
                colleagueName = a.ColleagueName, movementSequence = a.MovementSequence, transferenceSequence = a.TransferenceSequence
            }).ToArray();
        }
        #endregion

        /// <summary>
        /// Starts from 0 so that Config fills in the configured company. Only the configuration is
        /// returned; the resolved id is dropped.
        /// </summary>
        public SOLRITRAFluigConfig GetFluigConfig()
        {
            int companyId = 0;
            return Config(ref companyId);
        }

        /// <summary>
        /// A null reply from getAvailableProcess becomes an empty array, so the caller always gets
        /// a list, possibly empty. Each process is tagged with the resolved companyId, which is the
        /// configured one when 0 was passed.
        /// </summary>
        public List<SOLRITRAFluigWorkflow> GetWorkflowList(int companyId, string userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return (svc.getAvailableProcess(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, Colleague(config, companyId, userId)) ?? new processDefinitionDto[0])
                    .Select(p => new SOLRITRAFluigWorkflow { CompanyId = companyId, Id = p.processId, Description = p.processDescription }).ToList();
        }

        /// <summary>
        /// Only the administrator credentials are sent here, with no colleague lookup. The two
        /// trailing zeros are passed to the service as they are. The service field sequence becomes
        /// StateId.
        /// </summary>
        public List<SOLRITRAFluigWorkflowState> GetWorkflowStates(Int32 companyId, String processId)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return (svc.getAvailableStatesDetail(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processId, 0, 0) ?? new processStateDto[0])
                    .Select(s => new SOLRITRAFluigWorkflowState
                    {
                        CompanyId = companyId, ProcessId = s.processId, StateId = s.sequence, Version = s.version, Name = s.stateName, Description = s.stateDescription
                    }).ToList();
        }

        /// <summary>
        /// Works through the module instead of a client, passing the resolved company id and the
        /// configuration.
        /// </summary>
        public List<Int32> GetActiveStates(Int32 companyId, Int32 instanceId, String userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>())
                return fluigMod.GetActiveStatesColleagueID(companyId, instanceId, null, userId, config);
        }

        /// <summary>
        /// Same as the four-argument overload with returnAdmUser set to true.
        /// </summary>
        public String GetColleagueID(Int32 companyId, Int32 instanceId, String userId)
        {
            return GetColleagueID(companyId, instanceId, userId, true);
        }

        public String GetColleagueID(Int32 companyId, Int32 instanceId, String userId, Boolean returnAdmUser)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (IRMSFluigIntegrationServer fluigInt = SOLRITRABroker.CreateServer<IRMSFluigIntegrationServer>("SOLRITRAFluigIntegrationServer"))
                return fluigInt.GetColleagueID(config, companyId, userId, returnAdmUser);
        }

        /// <summary>
        /// Resolves the company and configuration, then leaves the whole job to the module.
        /// </summary>
        public Tuple<string[][], List<int>> GetCardDataAndState(int companyId, int processInstanceId, string colleagueID, string userId, bool estadoFinal)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>())
                return fluigMod.GetCardDataAndState(config, companyId, processInstanceId, colleagueID, userId, estadoFinal);
        }

        #region Criação de solicitações
        /// <summary>
        /// The overloads chain down to the parameter-object version. This one adds empty card data,
        /// and the next one adds completeTask false.
        /// </summary>
        public Int32 CreateInstance(Int32 companyId, String processId, String colleagueId, String comments, String userId = null)
        {
            return CreateInstance(companyId, processId, colleagueId, comments, new string[0][], userId);
        }

        public Int32 CreateInstance(Int32 companyId, String processId, String colleagueId, String comments, String[][] cardData, String userId = null)
        {
            return CreateInstance(companyId, processId, colleagueId, comments, cardData, userId, false);
        }

        public Int32 CreateInstance(Int32 companyId, String processId, String colleagueId, String comments, String[][] cardData,
            String userId = null, Boolean completeTask = false)
        {
            return CreateInstance(new SOLRITRAFluigProcessStartParams
            {
                CompanyId = companyId, ProcessId = processId, ColleagueId = colleagueId, Comments = comments, CardData = cardData, UserId = userId, CompleteTask = completeTask
            });
        }

        /// <summary>Inicia a solicitação no Fluig (startProcess) e devolve o número dela (iProcess).</summary>
        public Int32 CreateInstance(SOLRITRAFluigProcessStartParams startParams)
        {
            // Always starts with ChooseState 0 and managerMode false and sends no appointments.
            // Attachments come from the parameter object.
            string[][] result = StartProcessClassic(startParams.ColleagueId, startParams.UserId, startParams.CompanyId, startParams.ProcessId,
                startParams.CompleteTask, 0, startParams.Comments, startParams.CardData, false, startParams.Attachments);
            // The reply is a list of name/value rows, and an "ERROR" row makes this throw with its
            // message. For example, [["ERROR","x"]] throws with "x", while [["iProcess","123"]]
            // returns 123.
            string[] error = result.FirstOrDefault(r => r.Length > 1 && r[0] == "ERROR");
            if (error != null)
                throw new SOLRITRAApplicationException(error[1]);
            // If there is no "ERROR" row and no "iProcess" row, First throws
            // InvalidOperationException.
            return SOLRITRAConvert.ToInt32(result.First(r => r.Length > 1 && r[0] == "iProcess")[1]);
        }

        /// <summary>
        /// Starts the process with the administrator credentials only, without any colleague
        /// lookup. The service reply is returned as it is.
        /// </summary>
        public string[] SimpleStartProcess(int companyId, string processId, string comments, string[][] cardData,
            List<SOLRITRAFluigProcessAttachment> attachment = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.simpleStartProcess(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processId, comments, Attachments(attachment), cardData);
        }

        /// <summary>
        /// An empty or null colleagueId becomes an empty target array, and null cardData becomes an
        /// empty matrix, so the service never gets null for either.
        /// </summary>
        public string[][] StartProcessClassic(string colleagueId, string userId, int companyId, string processId, bool CompleteTask, int ChooseState,
                                    string comments, string[][] cardData, bool managerMode, List<SOLRITRAFluigProcessAttachment> attachment = null,
                                    List<SOLRITRAFluigProcessTaskAppointment> appointment = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.startProcess(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processId, ChooseState,
                    string.IsNullOrEmpty(colleagueId) ? new string[0] : new[] { colleagueId }, comments, Colleague(config, companyId, userId),
                    CompleteTask, Attachments(attachment), cardData ?? new string[0][], Appointments(appointment), managerMode);
        }
        #endregion

        #region Movimentação de solicitações
        /// <summary>
        /// Same as the overload below, with the reply message discarded.
        /// </summary>
        public bool CancelInstance(Int32 companyId, Int32 processInstanceId, String cancelText, string userId = null)
        {
            return CancelInstance(companyId, processInstanceId, cancelText, userId, out _);
        }

        /// <summary>Cancela a solicitação; o Fluig responde "OK" ou a mensagem do erro.</summary>
        public bool CancelInstance(Int32 companyId, Int32 processInstanceId, String cancelText, string userId, out string message)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                message = svc.cancelInstance(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processInstanceId, Colleague(config, companyId, userId), cancelText);
            // The comparison ignores case. Any other reply, null included, gives false while
            // message still carries the reply.
            return string.Equals(message, "OK", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The colleague id array and cardData are passed through without defaults. Attachments and
        /// appointments are sent as null.
        /// </summary>
        public String[][] UpdateInstance(Int32 companyId, Int32 processInstanceId, Int32 choosedState, String[] colleagueIds,
            String comments, Boolean completeTask, String[][] cardData, Boolean managerMode, Int32 threadSequence,
            String userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.saveAndSendTask(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processInstanceId, choosedState, colleagueIds,
                    comments, Colleague(config, companyId, userId), completeTask, null, cardData, null, managerMode, threadSequence);
        }

        /// <summary>
        /// Like UpdateInstance, but takes a single colleague id, wrapped as in StartProcessClassic,
        /// plus optional attachments and appointments.
        /// </summary>
        public string[][] SaveAndSendTask(int companyId, int processInstanceId, int choosedState, string colleagueId,
                                string comments, bool completeTask, string[][] cardData, bool managerMode, int threadSequence, string userId = null,
                                List<SOLRITRAFluigProcessAttachment> attachment = null, List<SOLRITRAFluigProcessTaskAppointment> appointment = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.saveAndSendTask(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processInstanceId, choosedState,
                    string.IsNullOrEmpty(colleagueId) ? new string[0] : new[] { colleagueId }, comments, Colleague(config, companyId, userId),
                    completeTask, Attachments(attachment), cardData, Appointments(appointment), managerMode, threadSequence);
        }

        /// <summary>
        /// The service takes the colleague before the instance and thread numbers, so the argument
        /// order here differs from the other calls.
        /// </summary>
        public String TakeProcessTask(Int32 companyId, Int32 processInstanceId, Int32 threadSequence, String userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.takeProcessTask(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, Colleague(config, companyId, userId), processInstanceId, threadSequence);
        }
        #endregion

        #region Consultas
        /// <summary>
        /// Delegates to the module with the resolved company, passing null for the two arguments
        /// between the instance id and userId.
        /// </summary>
        public List<SOLRITRAFluigWorkHistory> GetHistories(Int32 companyId, Int32 processInstanceId, String userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (SOLRITRAFluigMod fluigMod = this.CreateModule<SOLRITRAFluigMod>())
                return fluigMod.GetHistoriesColleagueID(config, companyId, processInstanceId, null, null, userId);
        }

        public string[][] GetInstanceCardData(int companyId, int processInstanceId, string userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.getInstanceCardData(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, Colleague(config, companyId, userId), processInstanceId);
        }

        /// <summary>Valor de um campo do formulário da solicitação (par nome/valor de getInstanceCardData).</summary>
        public string GetCardValue(int companyId, int processInstanceId, string userId, string cardFieldName)
        {
            // The first row whose name matches case-insensitively wins. For example, rows
            // [["Nome","X"]] with cardFieldName "nome" give "X". The result is null when the card
            // data is null, nothing matches, or the matching row has no value.
            return GetInstanceCardData(companyId, processInstanceId, userId)?
                .FirstOrDefault(campo => campo.Length > 1 && string.Equals(campo[0], cardFieldName, StringComparison.OrdinalIgnoreCase))?[1];
        }

        public string ExportProcess(int companyId, string processId)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            using (WorkflowEngineServiceService svc = Service(companyId, config))
                return svc.exportProcess(config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, processId);
        }

        /// <summary>
        /// Resolves the configuration, then calls the explicit overload with the configured server
        /// address and administrator credentials.
        /// </summary>
        public SOLRITRAFluigDataset GetDataset(Int32 companyId, String datasetName, String[] fields,
            List<SOLRITRAFluigDatasetConstraint> constraint, String[] order, String userId = null)
        {
            SOLRITRAFluigConfig config = Config(ref companyId);
            return GetDataset(config.FluigServerAddress, config.FluigAdmUserName, config.FluigAdmUserPassword, companyId, datasetName, fields, constraint, order, userId);
        }

        /// <summary>Consulta um dataset do Fluig (ECMDatasetService.getDataset) no servidor e com o usuário informados.</summary>
        public SOLRITRAFluigDataset GetDataset(String fluigServerAddress, String fluigAdmUserName, String fluigAdmUserPassword,
            Int32 companyId, String datasetName, String[] fields,
            List<SOLRITRAFluigDatasetConstraint> constraint, String[] order, String userId = null)
        {
            // Builds its own client instead of going through Service, so only the proxy and the
            // address come from elsewhere.
            using (ECMDatasetServiceService svc = new ECMDatasetServiceService())
            {
                svc.Proxy = SOLRITRAFluigMod.GetProxy(companyId);
                // A slash is added when the address lacks one. An address "abc" becomes
                // "abc/webdesk/ECMDatasetService", and "abc/" gives the same result.
                svc.Url = String.Format("{0}webdesk/ECMDatasetService", fluigServerAddress.EndsWith("/") ? fluigServerAddress : fluigServerAddress + "/");
                // A null constraint list stays null; otherwise each constraint is copied field by
                // field into a search DTO.
                datasetDto ds = svc.getDataset(companyId, fluigAdmUserName, fluigAdmUserPassword, datasetName, fields,
                    constraint?.Select(c => new searchConstraintDto
                    {
                        contraintType = c.contraintType, fieldName = c.fieldName, finalValue = c.finalValue, initialValue = c.initialValue, likeSearch = c.likeSearch
                    }).ToArray(), order);
                // A null reply, null columns or null value rows all become empty lists. Each cell
                // goes through Convert.ToString(object), so a null cell becomes an empty string.
                return new SOLRITRAFluigDataset
                {
                    columns = (ds?.columns ?? new string[0]).ToList(),
                    values = (ds?.values ?? new valuesDto[0]).Select(v => (v.value ?? new object[0]).Select(Convert.ToString).ToList()).ToList()
                };
            }
        }
        #endregion
    }
}
