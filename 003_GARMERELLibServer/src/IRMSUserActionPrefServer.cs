/*
 * Declares the WCF contract through which clients read and record a user's pinned actions, action
 * preferences and action executions. The three GetUserActionPref overloads are published under
 * distinct operation names because WCF needs every operation in a contract to have a unique name.
 */
using System;
using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Preferências e uso das ações do usuário (GUSRACTIONPREF, GUSRACTIONEXEC): ações fixadas, mais usadas
    /// e últimas executadas no MDI.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSUserActionPrefServer : IRMSServerAutoRegister
    {
        [OperationContract]
        DataTable GetUserActionPref(string CodUsuario);

        [OperationContract]
        DataTable GetUserHostClientActionPref(string CodUsuario);

        /// <summary>
        /// The Name here, and the one on the next overload, must stay different from each other and
        /// from "GetUserActionPref", or the service contract cannot be built.
        /// </summary>
        [OperationContract(Name = "GetUserActionPrefDefault")]
        DataTable GetUserActionPref(string CodUsuario, bool LoadDefaultUser);

        [OperationContract(Name = "GetUserActionPrefHostClient")]
        DataTable GetUserActionPref(string CodUsuario, bool LoadDefaultUser, bool hostClientEnabled);

        [OperationContract]
        void SetUserActionPrefMobility(string CodUsuario, string ActionId, bool Fixed);

        /// <summary>
        /// Unlike LogMDIActionExecution, this logging call also carries an Int32 Coligada alongside
        /// the user and action.
        /// </summary>
        [OperationContract]
        void LogActionExecution(Int32 Coligada, string CodUsuario, string ActionId);

        [OperationContract]
        MDIActionExecutionInfo[] GetMDITopActions(string codUsuario);

        [OperationContract]
        MDIActionExecutionInfo[] GetMDILastActions(string codUsuario);

        [OperationContract]
        void LogMDIActionExecution(string CodUsuario, string ActionId);
    }
}
