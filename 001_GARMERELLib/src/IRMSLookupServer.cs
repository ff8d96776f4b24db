/*
 * Declares a one-operation contract for reading lookup values, taking a single arguments object
 * and returning rows as object arrays.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.ServiceModel;

namespace GARMEREL.Lib
{    
    /// <summary>
    /// Carries only the binding attribute, not the web service attribute that the other contracts
    /// here use.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Namespace="http://www.valrelin.com/", ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSLookupServer : IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Each list entry is one row as an object array, so callers read columns by position.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.List<object[]> ReadLookupValuesAssync(ReadLookupValuesAssyncEventArgs args);
    }
}
