using System;
using System.IO;
using System.Windows.Forms;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Utils;
using System.ServiceModel;
using System.ServiceModel.Web;
#if DevComp
using System.Data.SqlClient;
#endif
#if Oracle
using System.Data.OracleClient;
#endif
#if Tds
using Mono.Data.Tds;
#endif

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo servidor de regras de negócio da classe do servidor que disponibiliza os serviços para realizar unitTests de todas as chamadas necessárias.
    /// </summary>	
    [ServiceContract(Namespace = SOLRITRADefines.TOTVS_HISTORICAL_NAMESPACE)]
    public interface IRMSApiHealthCheckServer : IRMSServer, System.IDisposable, IRMSServerAutoRegister
    {
        /// <summary>
        /// Verifica a licença.
        /// </summary>
        [WebInvoke(UriTemplate = "/License/", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [OperationContract]
        Stream CheckLicense();

        /// <summary>
        /// Consome uma licença.
        /// </summary>
        [WebInvoke(UriTemplate = "/License/Get", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [OperationContract]
        Stream ConsumeLicense();

        /// <summary>
        /// Verifica o acesso ao banco de dados.
        /// </summary>
        [WebInvoke(UriTemplate = "/Database/", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [OperationContract]
        Stream CheckDatabase();

        /// <summary>
        /// Verifica o acesso ao banco de dados do alias informado.
        /// </summary>
        /// <param name="aliasName">Nome do alias.</param>
        [WebInvoke(UriTemplate = "/Database/{aliasName}", Method = "GET", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.Bare)]
        [OperationContract(Name = "CheckDatabase2")]
        Stream CheckDatabase(string aliasName);
	}
    }
