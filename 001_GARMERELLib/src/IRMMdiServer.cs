/*
 * Service contract behind the MDI host. It covers database and server details, menu data by
 * company, application and user, and per-user saved window state. It also covers auto-load
 * actions, logo type and environment checks. Overloads that share a method name get distinct
 * operation names through Name, so both can sit on one contract.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMMdiServer : IRMSServer
    {
        //Metodos 

        [OperationContract]
        string[] GetMaxStations();

        [OperationContract]
        string GetDatabaseVersion();

        [OperationContract]
        string GetServerName();

        [OperationContract]
        string GetDatabaseName();

        [OperationContract]
        string[] GetInfoDBList();

        [OperationContract]
        string GetDatabaseNameByAlias();

        [OperationContract]
        DataTable GetMenuData(string user);

        [OperationContract]
        DataTable ApplyResourceToSegmentAndModule(DataTable dataTable);

        /// <summary>
        /// Named explicitly because it overloads the DataTable version; clients reach this one as
        /// ApplyResourceToSegmentAndModuleDataSet.
        /// </summary>
        [OperationContract(Name = "ApplyResourceToSegmentAndModuleDataSet")]
        DataSet ApplyResourceToSegmentAndModule(DataSet dataSet);

        [OperationContract]
        DataTable GetMenuSQLData(int codColigada, string codAplicacao);

        [OperationContract]
        DataTable GetMenuGraphData(int codColigada);

        [OperationContract]
        DataTable GetMenuMyChannelsData(string codUsuario);

        [OperationContract]
        DataTable GetMenuReportsData(int codColigada, string codAplicacao);

        /// <summary>
        /// The extra codUsuario argument separates this from the two-argument overload, and the
        /// operation is published as GetMenuReportsDataWithFilter.
        /// </summary>
        [OperationContract(Name = "GetMenuReportsDataWithFilter")]
        DataTable GetMenuReportsData(int codColigada, string codAplicacao, string codUsuario);

        [OperationContract]
        IEnumerable<int> GetMenuPermissions(int codColigada, string codUsuario, string codSistema);

        [OperationContract]
        void SaveMDIInfo(string usuario, string nome, byte[] info);

        /// <summary>
        /// Counterpart of SaveMDIInfo, keyed by the same usuario and nome arguments.
        /// </summary>
        [OperationContract]
        byte[] GetMDIInfo(string usuario, string nome);

        [OperationContract]
        DataTable GetUserInfo(int codColigada, string user);

        [OperationContract]
        string GetWebServiceAddress();

        [OperationContract]
        bool GetWebServiceEnabled();

        /// <summary>
        /// Takes a company code and a user code and returns a string-keyed dictionary of values.
        /// </summary>
        [OperationContract]
        Dictionary<string, object> GetInfoWebServicesAndUser(int coligadadeCode, string userCode);

        [OperationContract]
        bool GetAnalisePreditivaEnabled();

        #region AutoLoadAction

        /// <summary>
        /// Returns the user's auto-load actions; SetAutoLoadActions takes the action names for the
        /// same codUsuario.
        /// </summary>
        [OperationContract]
        DataTable GetAutoLoadActions(string codUsuario);

        [OperationContract]
        void SetAutoLoadActions(string codUsuario, string[] actionNames);
        #endregion AutoLoadAction

        /// <summary>
        /// GetTypeLogo takes no user, while SetTypeLogo takes a user along with the type.
        /// </summary>
        [OperationContract]
        int GetTypeLogo();

        [OperationContract]
        void SetTypeLogo(int type, string codUsuario);

        [OperationContract]
        DataSet GetMetadataMenu(string actionModuleName);

        [OperationContract]
        DataTable GetModuleControllerInfo(string actionModuleName);

        [OperationContract]
        string GetColigadaNomeFantasia(int codColigada);

        /// <summary>
        /// Recupera a versão do Sistema Operacional do Server 
        /// Não existe método na classe SOLRITRA.Win32 para carregar a versão atual do SO.
        /// </summary>
        /// <returns>Objeto do tipo versão ||| Return: object( s) representing {Version}</returns>
        [OperationContract]
        Version GetOperationSystemVersion();

        [OperationContract]
        SOLRITRAEnvironmentBDEnum GetEnvironmentDB();

        [OperationContract]
        bool IsHomologEnvironment();

        [OperationContract]
        Dictionary<string, object> GetGeneralInfo();

        /// <summary>
        /// Takes a variable list of method names and returns a dictionary keyed by string.
        /// </summary>
        [OperationContract]
        Dictionary<string, object> GetServerPropertiesToMDIMain(params string[] methodsName);

        [OperationContract]
        bool GetAllowSecureEnrolledDevices();
    }
}
