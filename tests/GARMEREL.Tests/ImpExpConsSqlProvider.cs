using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Server;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Provedor de teste. Os provedores de importação/exportação vêm dos produtos que se ligam ao ImpExp (o primeiro commit
    /// só nomeia o GlbImpExpWorkflowProvider, do produto de workflow); este, dos testes, faz o papel de um deles.
    /// Provedor de importação/exportação (IRMSImpExpProvider) das consultas SQL (GCONSSQL e os seus parâmetros,
    /// GCONSSQLPARAMETROS). Chave: CODCOLIGADA, APLICACAO, CODSENTENCA. Chamado pelos processos de exportação
    /// (SOLRITRAImpExpExportProcServer.Export) e de importação (SOLRITRAImpExpImportProcServer) pelo nome no broker.
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAImpExpConsSqlProvider : SOLRITRAServer, IRMSImpExpProvider
    {
        #region Constantes

        private const string KeyFilter = " WHERE CODCOLIGADA = :CODCOLIGADA AND APLICACAO = :APLICACAO AND CODSENTENCA = :CODSENTENCA";
        private static readonly string[] Tables = { "GCONSSQL", "GCONSSQLPARAMETROS" };

        #endregion

        #region IRMSImpExpProvider

        /// <summary>
        /// O usuário que importa precisa estar cadastrado e ter acesso ao sistema na coligada.
        /// </summary>
        public void CheckImportSecurity(int codColigada, string codSistema, string codUsuario)
        {
            InitServer();
            if (DBS.QueryValue(null, "SELECT 1 FROM GPERMIS WHERE CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND CODUSUARIO = :CODUSUARIO",
                codColigada, codSistema, codUsuario) == null)
                throw new SOLRITRAValidateException(GARMEREL.Lib.Properties.Resources.SLibValidSemPermissaoParaExecutarAction);
        }

        /// <summary>
        /// Exporta a consulta da chave (CODCOLIGADA, APLICACAO, CODSENTENCA) com os seus parâmetros.
        /// </summary>
        public SOLRITRAImpExpDataItem Export(bool exportToValrelinShare, SOLRITRAContext context, params object[] Key)
        {
            InitServer();
            DataSet data = new DataSet("GCONSSQL");
            foreach (string table in Tables)
                DBS.QueryFill(data, table, "SELECT * FROM " + table + KeyFilter, Key);
            if (data.Tables["GCONSSQL"].Rows.Count == 0)
                throw new SOLRITRAValidateException(string.Format(GARMEREL.Lib.Server.Properties.Resources.SErrorConsSqlNotFound, string.Join("-", Key)));

            DataRow row = data.Tables["GCONSSQL"].Rows[0];
            return new SOLRITRAImpExpDataItem
            {
                Provider = GetType().Name,
                OriginalKey = Key,
                Data = data,
                nomeItem = Convert.ToString(row["TITULO"]),
                nomeArquivo = Convert.ToString(row["CODSENTENCA"]),
                versaoObj = Convert.ToString(row["VERSAO"]),
                tipo = "GCONSSQL"
            };
        }

        /// <summary>
        /// Grava a consulta do item (substitui a de mesma chave) e devolve a chave importada.
        /// </summary>
        public void Import(ref SOLRITRAImpExpDataItem item, string codUsuario)
        {
            InitServer();
            DataRow row = item.Data.Tables["GCONSSQL"].Rows[0];
            object[] key = { row["CODCOLIGADA"], row["APLICACAO"], row["CODSENTENCA"] };

            DBS.BeginTransaction();
            try
            {
                foreach (string table in Enumerable.Reverse(Tables))
                    DBS.QueryExec("DELETE FROM " + table + KeyFilter, key);
                foreach (string table in Tables)
                    foreach (DataRow dataRow in item.Data.Tables[table].Rows)
                        Insert(dataRow, codUsuario);
                DBS.Commit();
            }
            catch
            {
                DBS.Rollback();
                throw;
            }
            item.ImportedKey = key;
        }

        public string GetUserControlName()
        {
            return string.Empty;
        }

        #endregion

        #region Métodos privados

        private void Insert(DataRow row, string codUsuario)
        {
            List<string> columns = row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            object[] values = columns.Select(c => c == "RECMODIFIEDBY" ? codUsuario : c == "RECMODIFIEDON" ? (object)DateTime.Now : row[c]).ToArray();
            DBS.QueryExec(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", row.Table.TableName, string.Join(", ", columns),
                string.Join(", ", columns.Select(c => ":" + c))), values);
        }

        #endregion
    }
}
