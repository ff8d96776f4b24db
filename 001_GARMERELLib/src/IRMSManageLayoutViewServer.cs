/*
 * Declares a one-operation WCF contract returning the saved layout names for a user and a grid id
 * as a DataTable.
 */
using System;
using System.CodeDom.Compiler;
using System.Web;
using System.Web.Services;
using System.ServiceModel;

namespace GARMEREL.Lib
{    
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSManageLayoutViewServer : IRMSServer, System.IDisposable {
        
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetLayoutNames(string codUsuario, string gridID);
    }
}
