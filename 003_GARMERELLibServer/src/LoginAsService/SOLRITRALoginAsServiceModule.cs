using System;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.LoginAsService.IService;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Login de serviço ("SOLRITRALoginAsServiceModule"): abre a conexão do alias com o usuário de banco do alias
    /// e cria o principal do serviço (RMServices, RMEsqueciMinhaSenha...), sem senha de usuário.
    /// </summary>
    public class SOLRITRALoginAsServiceModule : SOLRITRAModule, IRMSLoginAsServiceModule
    {
        public CorporePrincipal ExecuteService(string aliasName, string serviceName)
        {
            return ExecuteService(aliasName, serviceName, false);
        }

        public CorporePrincipal ExecuteService(string aliasName, string serviceName, bool checkDbVersion)
        {
            DbAlias alias = DbAlias.GetDbAlias(aliasName);
            string dbUser, dbPassword, connStr = string.Empty;
            SOLRITRALogin.GetAliasParams(alias, out dbUser, out dbPassword);

            using (IDbServices dbs = alias.OpenConnection(dbUser, dbPassword, ref connStr, SOLRITRALoginErrorCode.ErroConexaoBaseDados))
            {
                if (checkDbVersion)
                    SOLRITRALogin.CheckDbVersion(dbs);
            }

            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData(serviceName, alias.Alias, connStr,
                SOLRITRALoginServer.GetDriverType(alias), Environment.MachineName, false, true);
            principal.RunningAtService = true;
            SOLRITRALoginServer.SignPrincipal(principal);
            return principal;
        }
    }
}
