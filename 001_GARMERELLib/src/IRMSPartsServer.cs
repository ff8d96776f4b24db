/*
 * Declares the WCF contract for parts, built on IRMSDataServer. It inserts and removes single part
 * controls, reads and saves the parts table, reads a user's parts, and answers existence and
 * maximum-code queries.
 */
using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Data;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSPartsServer : IRMSDataServer, IRMSServer, System.IDisposable
    {
        
        /// <summary>
        /// A part control is stored with its key, name, description, system code and image bytes.
        /// RemovePartControl uses only the key.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        void InsertPartControl(string part, string name, string desc, string codSistema, byte[] image);

        [global::System.ServiceModel.OperationContractAttribute()]
        void RemovePartControl(string part);

        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable ReadParts();

        /// <summary>
        /// Takes back a DataTable, normally the one ReadParts produced.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        void SaveParts(System.Data.DataTable dtPart);

        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetUserParts(int codColigada, string codUsuario);

        /// <summary>
        /// Returns the highest code for the given company, which callers can use to choose the next
        /// code.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        int GetMaxCodGuia(int codColigada);

        /// <summary>
        /// Takes an untyped object array, so the number, order and types of its values are set by
        /// the implementation.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        bool ExistsInDataBase(object[] param);
    }
}
