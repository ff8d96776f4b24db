/*
 * Declares a small mail-related data contract, built on IRMSDataServer, that returns the mail
 * recipients of a location and the locations of a user.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.ServiceModel;

namespace GARMEREL.Lib
{    
    /// <summary>
    /// Both the ASMX and WCF attributes use the shared namespace, matching the other contracts.
    /// </summary>
    [System.Web.Services.WebServiceAttribute(Namespace="http://www.valrelin.com/")]
    [System.Web.Services.WebServiceBindingAttribute(Namespace="http://www.valrelin.com/", ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSMailInfo : IRMSDataServer, IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Takes a location code and returns addresses as a string array.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        string[] GetLocRespMail(int CodLocPrt);

        /// <summary>
        /// Returns the user's locations as a DataTable, so columns are read by name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Data.DataTable GetUserLocs(string codUsuario);
    }
}
