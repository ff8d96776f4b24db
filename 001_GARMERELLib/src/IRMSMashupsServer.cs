/*
 * Declares the WCF contract for mashup links. It reads and saves one config object, and lists,
 * reads, saves and deletes individual links identified by a form id and an integer link id.
 */
using System;
using System.CodeDom.Compiler;
using System.Web.Services;
using System.Web.Script.Serialization;
using System.ServiceModel;
using System.Collections.Generic;


namespace GARMEREL.Lib
{    
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSMashupsServer : IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Config is read and written as a whole object, with no key.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        SOLRITRAMashupLinkConfig GetMashupConfig();

        [global::System.ServiceModel.OperationContractAttribute()]
        void SaveMashupConfig(SOLRITRAMashupLinkConfig config);

        [global::System.ServiceModel.OperationContractAttribute()]
        List<SOLRITRAMashupLinkListItem> GetMashupLinkList(string formID);

        /// <summary>
        /// A link is addressed by form id plus link id, and DeleteMashupLink uses the same pair.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        SOLRITRAMashupLink GetMashupLink(string formID, int linkID);

        /// <summary>
        /// Saving takes only the link object, so any form and link ids must travel inside it.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        void SaveMashupLink(SOLRITRAMashupLink mashupLink);

        [global::System.ServiceModel.OperationContractAttribute()]
        void DeleteMashupLink(string formID, int linkID);
    }
}
