/*
 * Declares the workflow server client contract. It reads the server configuration and lists
 * workflows and their states. It starts, updates, cancels and takes process instances, reads
 * history and card data, queries named datasets with constraints and ordering, and exports a
 * process. Card data travels as jagged string arrays. Many methods end with an optional userId
 * defaulting to null, which C# fills in at the call site, so leaving it out equals passing null.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFluigServer : IRMSServer
    {
        [OperationContract]
        SOLRITRAFluigConfig GetFluigConfig();

        [OperationContract]
        List<SOLRITRAFluigWorkflow> GetWorkflowList(int companyId, string userId = null);

        [OperationContract]
        List<SOLRITRAFluigWorkflowState> GetWorkflowStates(Int32 companyId, String processId);

        [OperationContract]
        List<Int32> GetActiveStates(Int32 companyId, Int32 instanceId, String userId = null);

        [OperationContract]
        String GetColleagueID(Int32 companyId, Int32 instanceId, String userId);
        /// <summary>
        /// This form adds returnAdmUser and is published as GetColleagueIDWithAdmUser.
        /// </summary>
        [OperationContract(Name = "GetColleagueIDWithAdmUser")]
        String GetColleagueID(Int32 companyId, Int32 instanceId, String userId, Boolean returnAdmUser);

        /// <summary>
        /// GetCardDataAndState has no OperationContract, so it serves only direct callers. It
        /// returns card data and a list of ints together in one Tuple.
        /// </summary>
        Tuple<string[][], List<int>> GetCardDataAndState(int companyId, int processInstanceId, string colleagueID, string userId, bool estadoFinal);

        /// <summary>
        /// There are four CreateInstance forms: a plain one, one with card data, one with card data
        /// and a completeTask flag defaulting to false, and one that takes all its inputs in a
        /// SOLRITRAFluigProcessStartParams object.
        /// </summary>
        [OperationContract(Name = "CreateInstance1")]
        Int32 CreateInstance(Int32 companyId, String processId, String colleagueId, String comments, String userId = null);
        [OperationContract(Name = "CreateInstance2")]
        Int32 CreateInstance(Int32 companyId, String processId, String colleagueId, String comments, String[][] cardData, String userId = null);
        [OperationContract(Name = "CreateInstance3")]
        Int32 CreateInstance(Int32 companyId, String processId, String colleagueId, String comments, String[][] cardData, 
            String userId = null, Boolean completeTask = false);
        [OperationContract(Name = "CreateInstance4")]
        Int32 CreateInstance(SOLRITRAFluigProcessStartParams startParams);

        [OperationContract(Name = "CancelInstance")]
        bool CancelInstance(Int32 companyId, Int32 processInstanceId, String cancelText, string userId = null);
        /// <summary>
        /// CancelInstance2 has no userId default and adds an out message next to the bool result.
        /// </summary>
        [OperationContract(Name = "CancelInstance2")]
        bool CancelInstance(Int32 companyId, Int32 processInstanceId, String cancelText, string userId, out string message);

        /// <summary>
        /// Takes an array of colleague ids plus a threadSequence, and returns a jagged string
        /// array.
        /// </summary>
        [OperationContract]
        String[][] UpdateInstance(Int32 companyId, Int32 processInstanceId, Int32 choosedState, String[] colleagueIds,
            String comments, Boolean completeTask, String[][] cardData, Boolean managerMode, Int32 threadSequence,
            String userId = null);

        [OperationContract]
        List<SOLRITRAFluigWorkHistory> GetHistories(Int32 companyId, Int32 processInstanceId, String userId = null);

        [OperationContract(Name = "GetDataset1")]
        SOLRITRAFluigDataset GetDataset(Int32 companyId, String datasetName, String[] fields,
            List<SOLRITRAFluigDatasetConstraint> constraint, String[] order, String userId = null);
        /// <summary>
        /// GetDataset2 takes the server address and the fluigAdm user name and password as
        /// arguments, which GetDataset1 does not. Its remaining arguments match GetDataset1's.
        /// </summary>
        [OperationContract(Name = "GetDataset2")]
        SOLRITRAFluigDataset GetDataset(String fluigServerAddress, String fluigAdmUserName, String fluigAdmUserPassword,
            Int32 companyId, String datasetName, String[] fields,
            List<SOLRITRAFluigDatasetConstraint> constraint, String[] order, String userId = null);

        [OperationContract]
        string GetCardValue(int companyId, int processInstanceId, string userId, string cardFieldName);

        [OperationContract]
        string[][] GetInstanceCardData(int companyId, int processInstanceId, string userId = null);

        /// <summary>
        /// Takes one colleagueId where UpdateInstance takes an array, and adds optional attachment
        /// and appointment lists, both null by default.
        /// </summary>
        [OperationContract]
        string[][] SaveAndSendTask(int companyId, int processInstanceId, int choosedState, string colleagueId,
                                string comments, bool completeTask, string[][] cardData, bool managerMode, int threadSequence, string userId = null,
                                List<SOLRITRAFluigProcessAttachment> attachment = null, List<SOLRITRAFluigProcessTaskAppointment> appointment = null);

        [OperationContract]
        String TakeProcessTask(Int32 companyId, Int32 processInstanceId, Int32 threadSequence, String userId = null);

        /// <summary>
        /// Needs no colleague or user id, and returns a flat string array.
        /// </summary>
        [OperationContract]
        string[] SimpleStartProcess(int companyId, string processId, string comments, string[][] cardData,
            List<SOLRITRAFluigProcessAttachment> attachment = null);

        /// <summary>
        /// Puts colleagueId and userId first and takes CompleteTask and ChooseState. Its attachment
        /// and appointment lists default to null.
        /// </summary>
        [OperationContract]
        string[][] StartProcessClassic(string colleagueId, string userId, int companyId, string processId, bool CompleteTask, int ChooseState,
                                    string comments, string[][] cardData, bool managerMode, List<SOLRITRAFluigProcessAttachment> attachment = null,
                                    List<SOLRITRAFluigProcessTaskAppointment> appointment = null);
        /// <summary>
        /// Returns a string for the given company and process ids.
        /// </summary>
        [OperationContract]
        string ExportProcess(int companyId, string processId);
    }
}
