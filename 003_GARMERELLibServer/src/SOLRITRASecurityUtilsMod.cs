using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Interfaces;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo de utilidades de segurança: supervisor (GPERMIS), perfis do usuário (GUSRPERFIL)
    /// e segurança de campos dos perfis (GAUTZTAB: INDPODECONSULTAR / INDPODEALTERAR).
    /// É também o provedor de segurança padrão das consultas SQL (ConsSQL).
    /// </summary>
    public class SOLRITRASecurityUtilsMod : SOLRITRAModule, IRMSSecurityUtilsMod, IRMSSecurityProvider
    {
        #region Supervisor e usuário

        /// <summary>
        /// Indica se o usuário é supervisor do sistema na coligada.
        /// </summary>
        public bool IsSupervisor(string codSistema, int codColigada, string codUsuario)
        {
            return DBS.QueryFind(@"SELECT CODUSUARIO FROM GPERMIS (NOLOCK) 
                WHERE CODUSUARIO = :CODUSUARIO AND CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND SUPERVISOR = 1",
                codUsuario, codColigada, codSistema);
        }

        /// <summary>
        /// Indica se o usuário é supervisor do sistema em alguma coligada.
        /// </summary>
        public bool IsSupervisorInSomeCompany(string codSistema, string codUsuario)
        {
            return DBS.QueryFind(@"SELECT CODUSUARIO FROM GPERMIS (NOLOCK) 
                WHERE CODUSUARIO = :CODUSUARIO AND CODSISTEMA = :CODSISTEMA AND SUPERVISOR = 1",
                codUsuario, codSistema);
        }

        /// <summary>
        /// Indica se o código informado é de um usuário cadastrado.
        /// </summary>
        public bool IsUser(string codUsuario)
        {
            return DBS.QueryFind("SELECT CODUSUARIO FROM GUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", codUsuario);
        }

        /// <summary>
        /// Indica se os dois sistemas estão integrados na coligada: o usuário de um pode operar o outro,
        /// ou seja, há usuário com permissão (GPERMIS) nos dois sistemas da coligada.
        /// </summary>
        public bool SistemasIntegrados(int coligada, string sistema1, string sistema2)
        {
            return DBS.QueryFind(@"SELECT P1.CODUSUARIO FROM GPERMIS P1 (NOLOCK) 
                INNER JOIN GPERMIS P2 (NOLOCK) ON P2.CODCOLIGADA = P1.CODCOLIGADA AND P2.CODUSUARIO = P1.CODUSUARIO 
                WHERE P1.CODCOLIGADA = :CODCOLIGADA AND P1.CODSISTEMA = :SISTEMA1 AND P2.CODSISTEMA = :SISTEMA2",
                coligada, sistema1, sistema2);
        }

        /// <summary>
        /// Altera o e-mail do usuário; a alteração fica em nome do usuário do contexto.
        /// O e-mail entra no CRC do usuário: o CONTROLE é recalculado na mesma transação.
        /// </summary>
        public void UpdateEmailUsuario(string codUsuario, string email)
        {
            string modifiedBy = SOLRITRAConvert.ToString(SOLRITRAContextManager.Principal?.Identity?.Name, codUsuario);
            DBS.BeginTransaction();
            try
            {
                DBS.QueryExec("UPDATE GUSUARIO SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE, EMAIL = :EMAIL WHERE CODUSUARIO = :CODUSUARIO",
                    modifiedBy, email, codUsuario);
                DataTable usuario = DBS.QuerySelect("GUSUARIO", "SELECT * FROM GUSUARIO WHERE CODUSUARIO = :CODUSUARIO", codUsuario);
                DBS.QueryExec("UPDATE GUSUARIO SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE, CONTROLE = :CONTROLE WHERE CODUSUARIO = :CODUSUARIO",
                    modifiedBy, new CrcBase.SOLRITRACrcSecurity().CalcCRCUsuario(usuario.Rows[0]), codUsuario);
                DBS.Commit();
            }
            catch
            {
                DBS.Rollback();
                throw;
            }
        }

        #endregion

        #region Perfis

        /// <summary>
        /// Códigos dos perfis do usuário na coligada, separados por vírgula.
        /// </summary>
        public string GetUsrPefil(int coligada, string usuario)
        {
            using (DataSet ds = GetPerfisUsuarioNaColigada(coligada, usuario))
            {
                return string.Join(",", ds.Tables["PERFIL"].Rows.Cast<DataRow>()
                    .Select(r => SOLRITRAConvert.ToString(r["CODPERFIL"])).Distinct());
            }
        }

        /// <summary>
        /// Perfis do usuário na coligada (tabela "PERFIL", linhas de GUSRPERFIL com o CONTROLE para a checagem de CRC).
        /// </summary>
        public DataSet GetPerfisUsuarioNaColigada(int coligada, string usuario)
        {
            DataSet ds = new DataSet();
            DBS.QueryFill(ds, "PERFIL", @"SELECT CODCOLIGADA, CODUSUARIO, CODSISTEMA, CODPERFIL, INDICE, CONTROLE 
                FROM GUSRPERFIL (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO", coligada, usuario);
            return ds;
        }

        #endregion

        #region Segurança de campos

        /// <summary>
        /// Campos restritos (não consulta ou não altera) pelos perfis ativos do usuário na coligada, nos sistemas em que
        /// ele tem permissão. Tabela "GAUTZTAB" com TABELA, COLUNA, INDPODECONSULTAR e INDPODEALTERAR.
        /// </summary>
        /// <param name="tabela">Tabela das restrições; vazio traz as de todas as tabelas.</param>
        public DataSet GetRestrictedFieldsFromTablesFilteredbyPermiss(int codcoligada, string usuario, string tabela)
        {
            return GetRestricoes(codcoligada, null, usuario, tabela, null);
        }

        /// <summary>
        /// Indica se o usuário pode consultar o campo.
        /// </summary>
        public bool FieldIsVisible(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName)
        {
            using (DataSet ds = GetRestricoes(codColigada, codSistema, codUsuario, tableName, fieldName))
            {
                return !ds.Tables["GAUTZTAB"].Rows.Cast<DataRow>().Any(r => NaoPode(r, "INDPODECONSULTAR"));
            }
        }

        /// <summary>
        /// Indica se o campo é somente leitura para o usuário (não pode alterar, ou nem consultar).
        /// </summary>
        public bool FieldIsReadOnly(int codColigada, string codSistema, string codUsuario, string tableName, string fieldName)
        {
            using (DataSet ds = GetRestricoes(codColigada, codSistema, codUsuario, tableName, fieldName))
            {
                return ds.Tables["GAUTZTAB"].Rows.Cast<DataRow>().Any(r => NaoPode(r, "INDPODEALTERAR") || NaoPode(r, "INDPODECONSULTAR"));
            }
        }

        /// <summary>
        /// Tabelas de origem das colunas (ColProps.SecTableOrigin, ColProps.Origin "TABELA.COLUNA" ou ColProps.OriginName)
        /// e, se pedido, a própria tabela.
        /// </summary>
        public List<string> GetTableNames(DataTable table, bool includeMainTable)
        {
            List<string> tableNames = new List<string>();
            if (includeMainTable && !string.IsNullOrEmpty(table.TableName))
                tableNames.Add(table.TableName.ToUpper());

            foreach (DataColumn column in table.Columns)
            {
                string origin = GetSecTable(column, string.Empty);
                if (!string.IsNullOrEmpty(origin) && !tableNames.Contains(origin))
                    tableNames.Add(origin);
            }
            return tableNames;
        }

        /// <summary>
        /// Marca nas colunas a segurança de campo do usuário: ColProps.CanView / SecVisible e SecReadOnly.
        /// </summary>
        public void ReadSecurityData(DataTable table, int codColigada, string codUsuario)
        {
            ReadSecurityData(table, codColigada, codUsuario, string.Empty);
        }

        /// <summary>
        /// Marca nas colunas a segurança de campo do usuário: ColProps.CanView / SecVisible e SecReadOnly.
        /// </summary>
        /// <param name="tableName">Tabela de segurança das colunas sem origem; vazio usa o nome da DataTable.</param>
        public void ReadSecurityData(DataTable table, int codColigada, string codUsuario, string tableName)
        {
            string mainTable = string.IsNullOrEmpty(tableName) ? table.TableName : tableName;

            using (DataSet ds = GetRestricoes(codColigada, null, codUsuario, null, null))
            {
                DataRow[] restricoes = ds.Tables["GAUTZTAB"].Select();

                foreach (DataColumn column in table.Columns)
                {
                    string secTable = GetSecTable(column, mainTable);
                    string secField = GetSecField(column).ToUpper();
                    var doCampo = restricoes.Where(r => string.Equals(SOLRITRAConvert.ToString(r["TABELA"]).Trim(), secTable, StringComparison.OrdinalIgnoreCase)
                                                     && string.Equals(SOLRITRAConvert.ToString(r["COLUNA"]).Trim(), secField, StringComparison.OrdinalIgnoreCase)).ToList();

                    bool canView = !doCampo.Any(r => NaoPode(r, "INDPODECONSULTAR"));
                    bool readOnly = !canView || doCampo.Any(r => NaoPode(r, "INDPODEALTERAR"));

                    DataProps.SetProps(column, ColProps.CanView, canView, ColProps.SecVisible, canView, ColProps.SecReadOnly, readOnly);
                }
            }
        }

        #endregion

        #region IRMSSecurityProvider

        /// <summary>
        /// Segurança de campos de uma consulta: marca as colunas e mantém (ColProps.KeepColumn) só as que o usuário pode consultar.
        /// </summary>
        public void ApplySecurity(DataTable table, int codColigada, string codUsuario)
        {
            ReadSecurityData(table, codColigada, codUsuario);
            foreach (DataColumn column in table.Columns)
                DataProps.SetProps(column, ColProps.KeepColumn, SOLRITRAConvert.ToBoolean(DataProps.GetProps(column, ColProps.CanView)));
        }

        /// <summary>
        /// A segurança padrão não acrescenta expressão de registro: os filtros de registro vêm da segurança estendida
        /// e dos filtros de perfil; devolve a expressão recebida.
        /// </summary>
        public string GetSecurityExpression(string result, DataTable table, int codColigada, int codFilial, string codUsuario, params object[] parameters)
        {
            return result;
        }

        #endregion

        #region Métodos privados

        private static bool NaoPode(DataRow row, string coluna)
        {
            return string.Equals(SOLRITRAConvert.ToString(row[coluna]).Trim(), "F", StringComparison.OrdinalIgnoreCase);
        }

        private static string GetSecTable(DataColumn column, string defaultTable)
        {
            string secTable = SOLRITRAConvert.ToString(DataProps.GetProps(column, ColProps.SecTableOrigin));
            if (string.IsNullOrEmpty(secTable))
            {
                string origin = SOLRITRAConvert.ToString(DataProps.GetProps(column, ColProps.Origin));
                if (origin.Contains("."))
                    secTable = origin.Substring(0, origin.IndexOf('.'));
                else
                    secTable = SOLRITRAConvert.ToString(DataProps.GetProps(column, ColProps.OriginName));
            }
            if (string.IsNullOrEmpty(secTable))
                secTable = defaultTable;
            return SOLRITRAConvert.ToString(secTable).ToUpper();
        }

        private static string GetSecField(DataColumn column)
        {
            if (column.ExtendedProperties["$" + ColProps.SecField] != null)
                return SOLRITRAConvert.ToString(column.ExtendedProperties["$" + ColProps.SecField]);
            string origin = SOLRITRAConvert.ToString(DataProps.GetProps(column, ColProps.Origin));
            if (origin.Contains("."))
                return origin.Substring(origin.IndexOf('.') + 1);
            string originalColumn = SOLRITRAConvert.ToString(DataProps.GetProps(column, ColProps.OriginalColumnName));
            return string.IsNullOrEmpty(originalColumn) ? column.ColumnName : originalColumn;
        }

        private DataSet GetRestricoes(int codColigada, string codSistema, string codUsuario, string tabela, string coluna)
        {
            string sql = @"SELECT DISTINCT GAUTZTAB.CODSISTEMA, GAUTZTAB.CODPERFIL, GAUTZTAB.TABELA, GAUTZTAB.COLUNA, GAUTZTAB.INDPODECONSULTAR, GAUTZTAB.INDPODEALTERAR 
                FROM GAUTZTAB (NOLOCK) 
                INNER JOIN GPERFIL (NOLOCK) ON GPERFIL.CODSISTEMA = GAUTZTAB.CODSISTEMA AND GPERFIL.CODPERFIL = GAUTZTAB.CODPERFIL 
                INNER JOIN GUSRPERFIL (NOLOCK) ON GUSRPERFIL.CODSISTEMA = GPERFIL.CODSISTEMA AND GUSRPERFIL.CODPERFIL = GPERFIL.CODPERFIL 
                INNER JOIN GPERMIS (NOLOCK) ON GPERMIS.CODCOLIGADA = GUSRPERFIL.CODCOLIGADA AND GPERMIS.CODSISTEMA = GUSRPERFIL.CODSISTEMA AND GPERMIS.CODUSUARIO = GUSRPERFIL.CODUSUARIO 
                WHERE GUSRPERFIL.CODCOLIGADA = :CODCOLIGADA AND GUSRPERFIL.CODUSUARIO = :CODUSUARIO AND GPERFIL.STATUS = 1 
                AND (GAUTZTAB.INDPODECONSULTAR = 'F' OR GAUTZTAB.INDPODEALTERAR = 'F')";
            List<object> parameters = new List<object> { codColigada, codUsuario };

            if (!string.IsNullOrEmpty(codSistema))
            {
                sql += " AND GAUTZTAB.CODSISTEMA = :CODSISTEMA";
                parameters.Add(codSistema);
            }
            if (!string.IsNullOrEmpty(tabela))
            {
                sql += " AND GAUTZTAB.TABELA = :TABELA";
                parameters.Add(tabela.ToUpper());
            }
            if (!string.IsNullOrEmpty(coluna))
            {
                sql += " AND GAUTZTAB.COLUNA = :COLUNA";
                parameters.Add(coluna.ToUpper());
            }

            DataSet ds = new DataSet();
            bool skipSecurity = DBS.SkipSecurity;
            DBS.SkipSecurity = true;
            try
            {
                DBS.QueryFill(ds, "GAUTZTAB", sql, parameters.ToArray());
            }
            finally
            {
                DBS.SkipSecurity = skipSecurity;
            }
            return ds;
        }

        #endregion
    }
}
