/*
 * Broker contract, published both as an ASMX web service and as WCF, that registers and recovers
 * servers and lists registered servers, objects and subscribers. It also controls the web API, the
 * trace file and configuration. Overloads get unique operation names through Name.
 * RecoverServerList is the only member without WebMethod, so it is reachable over WCF only.
 */
using Newtonsoft.Json;
using GARMEREL.Lib.ConfigOptions;
using System;
using System.ServiceModel;
using System.Collections;
using System.Collections.Generic;
using System.Web.Services;


namespace GARMEREL.Lib
{
    //Interface que representa as funcionalidades para envio e recepção de datareader, datatable, e dataset, via Delta e FastSerialization específica.
    [WebServiceBinding("IRMSBrokerServer", Namespace = SOLRITRAConstants.NameSpaceValrelin, ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [WebService(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSBrokerServer : IRMSServerAutoRegister
    {
        [WebMethod]
        [OperationContract]
        void RegisterServers();
        [WebMethod]
        [OperationContract]
        void UnregisterServers();
        [WebMethod]
        [OperationContract]
        void RegisterWebApi();
        [WebMethod]
        [OperationContract]
        void RegisterTGMFromConfig();
        /// <summary>
        /// Both the hostname and the port arrive as strings.
        /// </summary>
        [WebMethod]
        [OperationContract]
        void RegisterTGM(string hostname, string port);
        [WebMethod]
        [OperationContract]
        void ChangeConfig(string key, string value);
        [WebMethod]
        [OperationContract]
        void StopWebApi();
        [WebMethod]
        [OperationContract]
        List<string> GetAutoRegisterTypes();
        /// <summary>
        /// Reports success as a bool; RegisterServerExclusive has the same shape for exclusive
        /// registration.
        /// </summary>
        [WebMethod]
        [OperationContract]
        bool RegisterServer(string serverId);
        [WebMethod]
        [OperationContract]
        bool RegisterServerExclusive(string serverId);

        [WebMethod]
        [OperationContract]
        List<string> GetRegisteredServers();

        /// <summary>
        /// Published as GetRegisteredServers2 so it can coexist with the parameterless overload; it
        /// takes a protocol and a getWSEServices flag.
        /// </summary>
        [WebMethod]
        [OperationContract(Name = "GetRegisteredServers2")]
        List<string> GetRegisteredServers(RMSCOMMUNICATIONPROTOCOL protocol, bool getWSEServices);

        [WebMethod]
        [OperationContract]
        void RecoverServer(string serverSingleName);
        /// <summary>
        /// Takes a sequence of plain objects, so several servers are handled in one call.
        /// </summary>
        [OperationContract]
        void RecoverServerList(IEnumerable<object> serverList);

        [WebMethod]
        [OperationContract]
        List<SOLRITRAObjectInfo> GetClientObjectsInfo();

        /// <summary>
        /// Returns a bool and hands back fullClassName and assembly through out parameters for the
        /// given locale and objectId.
        /// </summary>
        [WebMethod]
        [OperationContract]
        bool GetLocalObjectInfo(string locale, string objectId, out string fullClassName, out string assembly);

        /// <summary>
        /// The error flag on Obsolete turns any compiled call to this member into a build error,
        /// though the operation stays on the contract.
        /// </summary>
        [Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        [WebMethod]
        [OperationContract]
        void ClearAllParamsCache();

        [WebMethod]
        [OperationContract]
        List<string> GetRegisteredServersList();

        [WebMethod]
        [OperationContract]
        IEnumerable<BrokerItem> GetServersList();

        /// <summary>
        /// GetObjectsList1 and GetObjectsList2 name the two overloads; the second takes a
        /// hostClientEnabled flag.
        /// </summary>
        [WebMethod]
        [OperationContract(Name = "GetObjectsList1")]
        IEnumerable<BrokerItem> GetObjectsList();

        [WebMethod]
        [OperationContract(Name = "GetObjectsList2")]
        IEnumerable<BrokerItem> GetObjectsList(bool hostClientEnabled);

        [WebMethod]
        [OperationContract]
        bool ProcessCustomAssemblies(List<string> files);

        [WebMethod]
        [OperationContract]
        int GetLicenceServerNotificationsPerCicle();
        
        [OperationContract]
        [WebMethod]
        BrokerParams GetServerBrokerParams();

        [OperationContract]
        [WebMethod]
        IEnumerable<BrokerItem> GetSubscribersList();
        
        [OperationContract]
        [WebMethod]
        void StartTraceFile();

        [OperationContract]
        [WebMethod]
        void StopTraceFile();

        [WebMethod]
        [OperationContract]
        void RegisterKnownHost();

        [WebMethod]
        [OperationContract]
        string GetHostHTTPBaseAddress();

        [OperationContract]
        [WebMethod]
        bool IsSecurityEnabled();

        [OperationContract]
        [WebMethod]
        bool IsCompressionEnabled();

        [OperationContract]
        [WebMethod]
        int GetRecomendedLatency();
    }
}
