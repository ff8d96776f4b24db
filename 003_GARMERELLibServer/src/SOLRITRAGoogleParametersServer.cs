using System;
using System.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Parâmetros de acesso do RM aos serviços Google ("SOLRITRAGoogleParametersServer"): por coligada, o proxy de saída
    /// (GPARAMSGOOGLE: SERVERPROXY, PORTPROXY, USERPROXY, PASSWORDPROXY criptografada como as conexões, DOMAIN), que a
    /// integração com o Fluig usa nas chamadas SOAP; e os dados da pessoa (PFUNC/PPESSOA, pela chapa) e da coligada.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class SOLRITRAGoogleParametersServer : SOLRITRAServer, IRMSGoogleParametersServer
    {
        #region IRMSGoogleParametersServer

        public DataTable GetParameters(Int16 CodColigada)
        {
            InitServer();
            return DBS.QuerySelect("GPARAMSGOOGLE", "SELECT * FROM GPARAMSGOOGLE (NOLOCK) WHERE CODCOLIGADA = :1", CodColigada);
        }

        public DataTable GetPessoa(string CodChapa)
        {
            InitServer();
            return DBS.QuerySelect("PPESSOA", @"SELECT PPESSOA.* FROM PFUNC (NOLOCK), PPESSOA (NOLOCK)
                WHERE PFUNC.CODCOLIGADA = :1 AND PFUNC.CHAPA = :2 AND PPESSOA.CODIGO = PFUNC.CODPESSOA",
                SOLRITRAContextManager.Principal.CodColigada, CodChapa);
        }

        public DataTable GetColigada(Int16 CodColigada)
        {
            InitServer();
            return DBS.QuerySelect("GCOLIGADA", "SELECT * FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA = :1", CodColigada);
        }

        #endregion
    }
}
