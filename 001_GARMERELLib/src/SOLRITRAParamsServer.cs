using System.CodeDom.Compiler;
using System.Web.Services;
using System.Xml.Serialization;
using System.Web.Services.Protocols;
using System.ServiceModel;

#pragma warning disable 1591

namespace GARMEREL.Lib
{
    /// <summary>
    /// The binding attribute claims WS-I Basic Profile 1.1 conformance, as in the other contracts.
    /// </summary>
    [System.Web.Services.WebServiceAttribute(Namespace="http://www.valrelin.com/")]
    [System.Web.Services.WebServiceBindingAttribute(Namespace="http://www.valrelin.com/", ConformsTo = System.Web.Services.WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSParamsServer : IRMSServer, System.IDisposable
    {
        
        /// <summary>
        /// Because of the params keyword, C# callers can list the key values after the flag; they
        /// arrive as one object array. This overload is published as ReadParams1.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="ReadParams1")]
        GARMEREL.Lib.SOLRITRAApplicationParamsBase ReadParams(bool throwOnLoadError, params object[] parameters);
        
        /// <summary>
        /// Published as ReadParams2; it adds a company code and a user ahead of the flag.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="ReadParams2")]
        GARMEREL.Lib.SOLRITRAApplicationParamsBase ReadParams(int codColigada, string codUsuario, bool throwOnLoadError, params object[] parameters);

        /// <summary>
        /// Obsolete with the error flag, so no code can compile a call to it. It returned the
        /// parameters paired with a DateTime.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [System.Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        [global::System.ServiceModel.OperationContractAttribute()]
        System.Collections.Generic.KeyValuePair<GARMEREL.Lib.SOLRITRAApplicationParamsBase, System.DateTime> ReadCachedParams(int codColigada, string codUsuario, bool throwOnLoadError, System.DateTime cacheTime, params object[] parameters);

        /// <summary>
        /// Same role as ReadParams1 but with a plain object array and no params keyword, so callers
        /// must build the array themselves.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        GARMEREL.Lib.SOLRITRAApplicationParamsBase ReadParamsFromDataTable(bool throwOnLoadError, object[] parameters);

        /// <summary>
        /// Writes a parameters object back, normally one returned by a ReadParams call.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute()]
        void UpdateParams(GARMEREL.Lib.SOLRITRAApplicationParamsBase applicationParamsBase);

        /// <summary>
        /// Both GetAllowedColigadas overloads are errors to call. They are keyed by a security id
        /// or by a module name.
        /// </summary>
        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetAllowedColigadas1")]
        [System.Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        short[] GetAllowedColigadas(int securityId, string user);

        [System.Web.Services.WebMethodAttribute()]
        [global::System.ServiceModel.OperationContractAttribute(Name="GetAllowedColigadas2")]
        [System.Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        short[] GetAllowedColigadas(string module, string user);
    }
    
    /// <summary>
    /// Extends the base contract with two cache operations, both of which now fail compilation for
    /// any caller.
    /// </summary>
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSParamsServerClearCache : IRMSParamsServer, IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Takes a full class name plus key values to clear one cached entry.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute()]
        [System.Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        void ClearCache(string fullClassName, params object[] parameters);
        
        /// <summary>
        /// Has no operation attribute, so under WCF it is not exposed as an operation.
        /// </summary>
        [System.Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        void ClearAllCache();
    }
    
    /// <summary>
    /// Extends the base contract with reads that take an extra untyped dbs argument. These
    /// overloads need the wire names ReadParams3 and ReadParams4 because the base already uses
    /// ReadParams1 and ReadParams2.
    /// </summary>
    [global::System.ServiceModel.ServiceContractAttribute(Namespace="http://www.valrelin.com/")]
    public interface IRMSParamsServerWithDbs : IRMSParamsServer, IRMSServer, System.IDisposable {
        
        /// <summary>
        /// Published as ReadCachedParams2, and, like the base version, obsolete with the error
        /// flag.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Name="ReadCachedParams2")]
        [System.Obsolete("Esse método não deve ser mais utilizado. Ele será removido na versão 2602!", true)]
        System.Collections.Generic.KeyValuePair<GARMEREL.Lib.SOLRITRAApplicationParamsBase, System.DateTime> ReadCachedParams(int codColigada, string codUsuario, bool throwOnLoadError, System.DateTime cacheTime, object dbs, params object[] parameters);

        /// <summary>
        /// Here parameters is a plain array without params, unlike ReadParams4 below.
        /// </summary>
        [global::System.ServiceModel.OperationContractAttribute(Name="ReadParams3")]
        GARMEREL.Lib.SOLRITRAApplicationParamsBase ReadParams(bool throwOnLoadError, object dbs, object[] parameters);
        
        [global::System.ServiceModel.OperationContractAttribute(Name="ReadParams4")]
        GARMEREL.Lib.SOLRITRAApplicationParamsBase ReadParams(int codColigada, string codUsuario, bool throwOnLoadError, object dbs, params object[] parameters);
    }
}
