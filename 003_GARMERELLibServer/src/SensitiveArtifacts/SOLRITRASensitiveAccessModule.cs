using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using GARMEREL.Lib.DataProtection.Server;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib.SensitiveArtifacts
{
    /// <summary>
    /// Registro de acesso a dados sensíveis ("SOLRITRASensitiveAccessModule"): quando a sentença de uma consulta SQL
    /// (GCONSSQL) lê um campo sensível do dicionário (GDIC.SENSIVEL = 1: a sentença cita a tabela e a coluna, ou a tabela
    /// com '*'), grava o log de leitura da proteção de dados (SOLRITRADataProtectionModule, GDATAPROTECTIONREADLOG) com o
    /// usuário, a estação e a rotina "GCONSSQL coligada/aplicação/código: TABELA.COLUNA, ...".
    /// </summary>
    [SOLRITRAServerInfo()]
    public class SOLRITRASensitiveAccessModule : SOLRITRAModule, IRMSSensitiveAccessModule
    {
        #region IRMSSensitiveAccessModule

        public void SaveSqlAcessSensitiveField(int codColigada, string codSistema, string codSentenca)
        {
            string sentenca = SOLRITRAConvert.ToString(DBS.QueryValue(null,
                "SELECT SENTENCA FROM GCONSSQL (NOLOCK) WHERE CODCOLIGADA = :1 AND APLICACAO = :2 AND CODSENTENCA = :3",
                codColigada, codSistema, codSentenca), string.Empty).ToUpperInvariant();
            var palavras = new HashSet<string>(Regex.Matches(sentenca, @"[A-Z0-9_$#]+").Cast<Match>().Select(m => m.Value));
            bool todasAsColunas = Regex.IsMatch(sentenca, @"(SELECT\s+(DISTINCT\s+)?|,\s*|\.)\*");

            List<string> campos = DBS.QuerySelect("GDIC", "SELECT TABELA, COLUNA FROM GDIC (NOLOCK) WHERE SENSIVEL = 1 ORDER BY TABELA, COLUNA")
                .Rows.Cast<DataRow>()
                .Where(r => palavras.Contains(r["TABELA"].ToString().ToUpperInvariant()) && (todasAsColunas || palavras.Contains(r["COLUNA"].ToString().ToUpperInvariant())))
                .Select(r => r["TABELA"] + "." + r["COLUNA"]).ToList();
            if (campos.Count == 0)
                return;

            string rotina = string.Format("GCONSSQL {0}/{1}/{2}: {3}", codColigada, codSistema, codSentenca, string.Join(", ", campos));
            CorporePrincipal principal = SOLRITRAContextManager.Principal;
            using (var dataProtection = SOLRITRABroker.CreateObject<IRMSDataProtectionModule>("SOLRITRADataProtectionModule"))
            {
                dataProtection.SetDbServices(DBS);
                dataProtection.WriteViewLog(new DataProtectionReadLogDTO
                {
                    Username = principal?.Identity.Name,
                    Hostname = principal?.HostName,
                    MachineIp = principal?.Ip,
                    Routine = rotina.Length > 255 ? rotina.Substring(0, 255) : rotina
                });
            }
        }

        #endregion
    }
}
