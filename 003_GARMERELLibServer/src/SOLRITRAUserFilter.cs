using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using static GARMEREL.Lib.SystemParameters;
using GARMEREL.Lib.Cache;

namespace GARMEREL.Lib.Server
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using GARMEREL.Lib;
    using GARMEREL.Lib.Data;
    using GARMEREL.Lib.Monitoring.Tracklog;
    using GARMEREL.Lib.Server.Properties;
    using static GARMEREL.Lib.SystemParameters;

    public class SOLRITRAUserFilter
    {
        /// <summary>
        /// Caches the user filter id from `GetFilterId` for two minutes, keyed by company, user and
        /// table name as passed. Whatever value the query yields is stored, so a lookup with no
        /// matching row is not repeated inside that window.
        /// </summary>
        private static readonly IRMSCacheService FiltroCache = CacheService.CreateTimedCache(typeof(int?), "FilterCacheId", TimeSpan.FromMinutes(2d), false, CacheIsolation.IsolatedByDataBase, true);
        /// <summary>
        /// Caches the list of profile filter ids built by `GetIds` for two minutes. An empty list
        /// is stored as well, so a user with no profile filters is not queried again until it
        /// expires.
        /// </summary>
        private static readonly IRMSCacheService FiltroPerfilCache = CacheService.CreateTimedCache(typeof(List<int>), "SOLRITRAFilterItem", TimeSpan.FromMinutes(2d), false, CacheIsolation.IsolatedByDataBase, true);

        /// <summary>
        /// Caches the finished clause string from `GetProfileFilterSql`, keyed by the arguments
        /// plus the context's company, system and branch.
        /// </summary>
        private static readonly IRMSCacheService CacheProfileFilter = CacheService.CreateTimedCache(typeof(SOLRITRAFilterCacheItem), "SOLRITRAUserFilter", TimeSpan.FromMinutes(2d), false, CacheIsolation.IsolatedByDataBase, true);
        /// <summary>
        /// Caches the finished clause string from `GetUserFilterSql`, with the same kind of key but
        /// without system codes.
        /// </summary>
        private static readonly IRMSCacheService CacheFilter = CacheService.CreateTimedCache(typeof(SOLRITRAFilterCacheItem), "SOLRITRAFilterCacheItem", TimeSpan.FromMinutes(2d), false, CacheIsolation.IsolatedByDataBase, true);

        /// <summary>
        /// Wrapper that lets a string be stored in the typed caches. Lookups use the cache key, not
        /// `Key`.
        /// </summary>
        internal class SOLRITRAFilterCacheItem
        {
            public string Key { get; set; }
            public string Value { get; set; }
        }

        #region Internal Implementation

        internal static SOLRITRAFilterItem GetFilterItem(IDbServices dbs, int codColigada, string codSistema, string codUsuario, DataTable table, SOLRITRAContext context)
        {
            // Uses the table's own `TableName` as the filter table name.
            return GetFilterItem(dbs, codColigada, codSistema, codUsuario, table, table.TableName, context);
        }

        private static int GetFilterId(IDbServices dbs, int codColigada, string codUsuario, string tabela)
        {
            // The key holds `tabela` as given, while the query uses its upper-case form. Names
            // that differ only in case therefore share one database row but get separate cache
            // entries.
            string key = string.Format("{0};{1};{2}", codColigada, codUsuario, tabela);

            int? id = FiltroCache.Get<int?>(key);
            if (id.HasValue) return id.Value;

            // ID da tabela X de filtro para o usuário logado
            object obj = dbs.QueryValue(-1, @"SELECT IDFILTRO FROM GFILTROUSUARIO (NOLOCK) WHERE CODCOLIGADA = :1 AND CODUSUARIO = :2 AND TABELA = :3",
                                codColigada,
                                codUsuario,
                                tabela?.ToUpper()
                                );

            // The converted value may be negative; `GetFilterItem` treats any negative id as "no
            // user filter".
            int i = Convert.ToInt32(obj);

            FiltroCache.Put(key, (int?)i);

            return i;
        }

        internal static SOLRITRAFilterItem GetFilterItem(IDbServices dbs, int codColigada, string codSistema, string codUsuario, DataTable table, string tableName, SOLRITRAContext context)
        {
            // A company of 0 stands for the current principal's company, so callers can pass 0 to
            // use the logged-in company.
            int codColigadaParameter = SOLRITRAConvert.ToInt32(codColigada == 0 ? (int?)SOLRITRAContextManager.Principal.CodColigada : codColigada);

            int i = GetFilterId(dbs, codColigadaParameter, codUsuario, tableName);

            // A missing context is built from the same company, system and user, so the filter can
            // resolve context-dependent values.
            if (context == null)
                context = new SOLRITRAContext { CodColigada = codColigadaParameter, CodSistema = codSistema, CodUsuario = codUsuario };

            if (i >= 0)
            {
                SOLRITRAFilter filter = new SOLRITRAFilter();
                filter.CodAplicacao = codSistema;
                filter.CodColigada = codColigadaParameter;
                filter.CodUsuario = "<restricao>";
                filter.DataTable = table;
                filter.TableName = tableName;
                filter.Context = context;
                // Only Oracle and SQL Server are mapped. Any other database type leaves
                // `DataBaseType` at whatever `SOLRITRAFilter` sets by default.
                switch (dbs.DatabaseType)
                {
                    case DatabaseType.Oracle:	// Oracle
                        filter.DataBaseType = SOLRITRAFilterDbType.Oracle;
                        break;
                    case DatabaseType.SqlServer:    // SQL Server
                        filter.DataBaseType = SOLRITRAFilterDbType.MSSQL;
                        break;
                }
                return filter.GetFilter(i, true);
            }
            return null;
        }

        internal static List<SOLRITRAFilterItem> GetProfileFilterItem(IDbServices dbs, int codColigada, string codSistema, string codUsuario, DataTable table, string tableName, SOLRITRAContext context)
        {
            // Profile filters are limited to the given system unless the other overload is called
            // with `ignoreSistema` true.
            return GetProfileFilterItem(dbs, codColigada, codSistema, codUsuario, table, tableName, context, false);
        }

        private static List<int> GetIds(IDbServices dbs, int coligada, string codSistema, string codUsuario, DataTable dataTable, string tableName, SOLRITRAContext context, bool ignoreSistema, string rotina)
        {
            // `rotina` and `ignoreSistema` are part of the key, so lists filtered by system and
            // lists across all systems are cached apart.
            string key = string.Format("{0};{1};{2};{3};{4};{5}", coligada, codSistema, codUsuario, tableName, ignoreSistema, rotina);
            List<int> filtros = FiltroPerfilCache.Get<List<int>>(key);

            if (filtros != null)
                return filtros;

            // Lista das colunas IDFILTRO do profile filter para o perfil do usuário atual
            const string concatSQLFilter = @"SELECT IDFILTRO 
                      FROM GUSRPERFIL U (NOLOCK)
                      JOIN GFILTROPERFIL F (NOLOCK) ON 
	                      U.CODPERFIL = F.CODPERFIL AND 
	                      U.CODSISTEMA = F.CODSISTEMA AND 
	                      U.CODCOLIGADA = F.CODCOLIGADA
                      JOIN GPERFIL P (NOLOCK) ON 
	                      P.CODPERFIL = F.CODPERFIL AND 
	                      P.CODSISTEMA = F.CODSISTEMA
                      WHERE 
                        P.STATUS = 1 AND
                        F.CODCOLIGADA = :1 AND
                        U.CODUSUARIO = :2 AND
                        TABELA = :3";

            // When `ignoreSistema` is false, a fourth condition on `F.CODSISTEMA` is appended, so
            // only profiles of that system count. Otherwise filters from every system the user has
            // a profile in are returned.
            var table = ignoreSistema ?
                dbs.QuerySelect("GFILTRO", concatSQLFilter, coligada, codUsuario, tableName.ToUpper()) :
                dbs.QuerySelect("GFILTRO", concatSQLFilter + Environment.NewLine + " AND F.CODSISTEMA = :4", coligada, codUsuario, tableName.ToUpper(), codSistema);

            var retorno = table.Rows.Cast<DataRow>().Select(x => SOLRITRAConvert.ToInt32(x["IDFILTRO"])).ToList();
            FiltroPerfilCache.Put(key, retorno);
            return retorno;
        }

        internal static List<SOLRITRAFilterItem> GetProfileFilterItem(IDbServices dbs, int codColigada, string codSistema, string codUsuario, DataTable table, string tableName, SOLRITRAContext context, bool ignoreSistema)
        {
            // Same rule as in the user filter path: a company of 0 means the principal's company.
            int coligadaParameter = SOLRITRAConvert.ToInt32(codColigada == 0 ? (int?)SOLRITRAContextManager.Principal.CodColigada : codColigada);
            List<int> filtros = GetIds(dbs, coligadaParameter, codSistema, codUsuario, table, tableName, context, ignoreSistema, "GetProfileFilterItem");

            // Null, not an empty list, signals "no profile filters"; `AddFilter` and `ValidateRow`
            // both test for null.
            if (filtros.Count == 0)
                return null;

            if (context == null)
                context = new SOLRITRAContext { CodColigada = coligadaParameter, CodSistema = codSistema, CodUsuario = codUsuario };

            // Builds one new `SOLRITRAFilter` per id, all sharing the same table and context. Any
            // database type other than Oracle is mapped to MSSQL here, unlike the switch in
            // `GetFilterItem`.
            return filtros.Select(x =>
                new SOLRITRAFilter
                {
                    CodAplicacao = codSistema,
                    CodColigada = coligadaParameter,
                    CodUsuario = "<restricao>",
                    DataTable = table,
                    TableName = tableName,
                    Context = context,
                    DataBaseType = dbs.DatabaseType == DatabaseType.Oracle ? SOLRITRAFilterDbType.Oracle : SOLRITRAFilterDbType.MSSQL
                }.GetFilter(x, true)).ToList();
        }

        private static string GetFilter(IDbServices dbs, int codColigada, string codSistema, string codUsuario, DataTable table, SOLRITRAContext context)
        {
            SOLRITRAFilterItem item = GetFilterItem(dbs, codColigada, codSistema, codUsuario, table, context);
            // Returns an empty string when the user has no filter for the table. `AddFilter` then
            // skips the user-filter splice.
            if (item != null)
                return item.Expression.GetSQLExpression();
            else
                return "";
        }

        /// <summary>
        /// Limpa o cache de filtros de usuário para forçar um novo carregamento.
        /// </summary>
        public static void ClearCache()
        {
            // Only the user filter id cache is cleared. Profile id lists and the cached clause
            // strings in the other three caches stay until their two-minute expiry.
            FiltroCache.Clear<int?>();
        }

        /// <summary>
        /// Adiciona ao sql passado o filtro existente a partir das seguições informadas pelo usuário na consulta.
        /// Concatena os filtros de getUserFilter e getProfileFilter
        /// </summary>
        public static string AddFilter(IDbServices dbs, int codColigada, string codAplicacao, string codUsuario, DataTable table, string sql)
        {
            SOLRITRAContext context = null;
            return AddFilter(dbs, codColigada, codAplicacao, codUsuario, table, sql, context);
        }

        /// <summary>
        /// Adiciona ao sql passado o filtro existente a partir das seguições informadas pelo usuário na consulta.
        /// Concatena os filtros de getUserFilter e getProfileFilter
        /// </summary>
        public static string AddFilter(IDbServices dbs, int codColigada, string codAplicacao, string codUsuario, DataTable table, string sql, SOLRITRAContext context)
        {
            return AddFilter(dbs, codColigada, codAplicacao, codUsuario, table, sql, context, false);
        }

        /// <summary>
        /// Adiciona ao sql passado o filtro existente a partir das seguições informadas pelo usuário na consulta.
        /// Concatena os filtros de getUserFilter e getProfileFilter
        /// </summary>
        public static string AddFilter(IDbServices dbs, int codColigada, string codAplicacao, string codUsuario, DataTable table, string sql, SOLRITRAContext context, bool ignoreSistema)
        {
            // Marker positions are searched in an upper-case copy and then applied to the original
            // `sql`, so both strings must line up character for character.
            string sqlUpper = sql.ToUpper();
            if (context == null)
            {
                context = new SOLRITRAContext();
                context.CodColigada = codColigada;
                context.CodSistema = codAplicacao;
                context.CodUsuario = codUsuario;
            }
            // The user filter is applied first and the profile filter second, both to the same
            // `sql` string.
            string sqlUserFilter = GetFilter(dbs, codColigada, codAplicacao, codUsuario, table, context);

            sqlUserFilter = SOLRITRAUtils.ResolveFilterContextVars(sqlUserFilter, context);

            if (!string.IsNullOrEmpty(sqlUserFilter))
            {
                var whereIndex = sqlUpper.IndexOf("/*WHERE*/", StringComparison.OrdinalIgnoreCase);
                var andIndex = sqlUpper.IndexOf("/*AND*/", StringComparison.OrdinalIgnoreCase);

                if (whereIndex > 0)
                {
                    sql = string.Format("{0} WHERE ({1}) {2} {3}", sql.Substring(0, whereIndex), sqlUserFilter, "/*AND*/", sql.Substring(whereIndex + "/*WHERE*/".Length));
                }
                else
                {
                    List<int> insertPos = new List<int>();
                    if (andIndex >= 0)
                        insertPos.Add(andIndex);
                    int currentIndex = andIndex;
                    while (currentIndex > 0 && sqlUpper.Length > currentIndex + 2)
                    {
                        currentIndex = sqlUpper.IndexOf("/*AND*/", currentIndex + 1, StringComparison.OrdinalIgnoreCase);
                        if (currentIndex > 0)
                        {
                            insertPos.Add(currentIndex);
                        }
                    }
                    // Inserting from the last position backward keeps the earlier recorded indexes
                    // valid, because text added further right does not shift them.
                    for (int i = insertPos.Count - 1; i >= 0; i--)
                    {
                        sql = sql.Insert(insertPos[i], string.Format(" AND ({0}) {1} ", sqlUserFilter, "/*AND*/"));
                    }
                }
            }

            // ProfileFilter
            {

                var itensFiltro = GetProfileFilterItem(dbs, codColigada, codAplicacao, codUsuario, table, table.TableName, context, ignoreSistema);
                if (itensFiltro == null || !itensFiltro.Any())
                    return sql;

                // Profile expressions are trimmed, empty ones are dropped, and the rest are sorted
                // and made distinct. Identical filters from several profiles therefore appear
                // once, in a stable order.
                var sqls = itensFiltro.Select(item => new { item, expression = item.Expression.GetSQLExpression().Trim() })
                .Where(a => !string.IsNullOrEmpty(a.expression))
                .OrderBy(a => a.expression)
                .Select(a => a.expression)
                .Distinct()
                .ToArray();

                for (int i = 0; i < sqls.Length; i++)
                    sqls[i] = SOLRITRAUtils.ResolveFilterContextVars(sqls[i], context);

                if (!sqls.Any())
                    return sql;

                // With expressions A and B and OR chosen, the loop below builds `((A)OR(B))`. The
                // parentheses make the missing spaces around the operator harmless.
                var condicaoProfileFilter = ConcatProfileFilterWithOr(dbs) ? "OR" : "AND";

                var whereProfileFilter = new StringBuilder("(");
                for (int i = 0; i < sqls.Count(); i++)
                {
                    whereProfileFilter.Append('(');
                    whereProfileFilter.Append(sqls[i]);
                    whereProfileFilter.Append(')');
                    if (i != (sqls.Count() - 1))
                        whereProfileFilter.Append(condicaoProfileFilter);
                }

                whereProfileFilter.Append(")");

                // Upper-cased again because the user-filter step may have changed `sql`.
                sqlUpper = sql.ToUpper();

                if (sqlUpper.Contains("/*WHERE*/"))
                {
                    var whereIndex = sqlUpper.IndexOf("/*WHERE*/", StringComparison.OrdinalIgnoreCase);
                    whereProfileFilter.Insert(0, " WHERE ");
                    sql = sql.Replace(sql.Substring(whereIndex, "/*WHERE*/".Length), whereProfileFilter.ToString() + string.Format(" {0} ", "/*AND*/"));
                }
                else if (sqlUpper.Contains("/*AND*/"))
                {
                    var andIndex = sqlUpper.IndexOf("/*AND*/", StringComparison.OrdinalIgnoreCase);
                    whereProfileFilter.Insert(0, " AND ");
                    sql = sql.Replace(sql.Substring(andIndex, "/*AND*/".Length), whereProfileFilter.ToString() + string.Format(" {0} ", "/*AND*/"));
                }

                // If the query has neither marker, the profile filter is silently not applied.
                return sql;
            }
        }

        /// <summary>
        /// Verifica se a linha atual satisfaz os filtros existentes, senão invoca exceção de credencial.
        /// </summary>
        public static void ValidateRow(IDbServices dbs, SOLRITRAContext context, DataRow row)
        {
            ValidateRow(dbs, context, row, false);
        }

        /// <summary>
        /// Verifica se a linha atual satisfaz os filtros existentes, senão invoca exceção de credencial.
        /// </summary>
        public static void ValidateRow(IDbServices dbs, SOLRITRAContext context, DataRow row, bool ignoreSistema)
        {
            // The user filter is checked first; a failing row throws with that filter's display
            // expression appended to the message.
            SOLRITRAFilterItem filterItem = GetFilterItem(dbs, context.CodColigada, context.CodSistema, context.CodUsuario, row.Table, context);
            if ((filterItem != null) && !filterItem.ValidateRow(row))
                throw new SOLRITRAApplicationException(Resources.SLibValidUFInformacaoNaoPodeSerSalvaPermissaoUsuario + filterItem.Expression.GetDisplayExpression());

            List<SOLRITRAFilterItem> filterItems = GetProfileFilterItem(dbs, context.CodColigada, context.CodSistema, context.CodUsuario, row.Table, row.Table.TableName, context, ignoreSistema);
            // A row passes the profile check if at least one profile filter accepts it, whatever
            // the OR/AND parameter says. If all fail, the message shows the display expression of
            // the last one that failed.
            if (filterItems != null)
            {
                bool validate = false;
                string msgError = string.Empty;
                foreach (var itensFiltro in filterItems)
                {
                    if (itensFiltro.ValidateRow(row))
                        validate = true;
                    else
                        msgError = itensFiltro.Expression.GetDisplayExpression();
                }

                if (!validate)
                    throw new SOLRITRAApplicationException(Resources.SLibValidUFInformacaoNaoPodeSerSalvaPermissaoPerfil + msgError);
            }
        }

        #endregion

        #region GetProfileFilterSql

        public static string GetProfileFilterSql(IDbServices dbs, int codColigada, string codUsuario, string[] codSistema, string tabela, SOLRITRAContext context)
        {
            // System codes are joined with dots into the key, so the order of the array matters.
            // The context's company, system and branch are part of the key because the clauses can
            // depend on context values.
            string key = string.Format("{0};{1};{2};{3};{4};{5};{6}", codColigada, codUsuario, string.Join(".", codSistema), tabela, context.CodColigada, context.CodSistema, context.CodFilial);

            var cached = CacheProfileFilter.Get<SOLRITRAFilterCacheItem>(key);

            if (cached != null)
                return cached.Value;

            string sql = InternalGetProfileFilterSql(dbs, codColigada, codUsuario, codSistema, tabela, context);

            // The `finally` stores the computed string in the cache before returning it. It only
            // runs after `InternalGetProfileFilterSql` has returned, so an exception leaves
            // nothing cached.
            try
            {
                return sql;
            }
            finally
            {
                cached = new SOLRITRAFilterCacheItem { Key = key, Value = sql };
                CacheProfileFilter.Put(key, cached);
            }
        }

        private static string InternalGetProfileFilterSql(IDbServices dbs, int codColigada, string codUsuario, string[] codSistema, string tabela, SOLRITRAContext context)
        {
            string retorno = string.Empty;
            List<string> Clausulas = new List<string>();
            try
            {
                using (DataSet ds = new DataSet())
                {
                    // Montando tabela de schemas dinâmica com os campos da tabela, para possibilitar que a função QueryFill abaixo funcione.
                    string sqlDataSet = string.Format("SELECT * FROM {0} (NOLOCK) WHERE 0=1", CheckTableName(tabela));
                    dbs.QueryFillUnSec(ds, tabela, sqlDataSet, null);
                    // Lista de perfis que o usuário logado tem.
                    // Utilizando o usuário para buscar as ids de todos os filtros que tem no perfils que ele faz parte
                    string concatSQLFilter = @"SELECT UP.CODPERFIL, UP.CODSISTEMA 
              FROM GUSRPERFIL UP (NOLOCK) 
              JOIN GPERFIL P (NOLOCK) ON 
	              P.CODPERFIL = UP.CODPERFIL AND 
	              P.CODSISTEMA = UP.CODSISTEMA
              WHERE P.STATUS = 1 AND UP.CODUSUARIO = :CODUSUARIO AND UP.CODSISTEMA IN (" + string.Join(",", ConcatAspas(codSistema)) + ") AND UP.CODCOLIGADA = :CODCOLIGADA /*AND*/";

                    dbs.QueryFill(ds, "Perfis", concatSQLFilter, codUsuario, codColigada);

                    // The caller's `context.CodColigada` is saved here and restored after the
                    // loop, because the loop sets it to the requested company while filters are
                    // built.
                    int colProf = context.CodColigada;

                    foreach (DataRow dataRow in ds.Tables["Perfis"].Rows)
                    {
                        // Mudando o context.CodColigada para o filtro funcionar corretamente.
                        context.CodColigada = codColigada;
                        // Each active profile of the user gives at most one filter id for the
                        // table. A negative id makes `GetFilter` return an empty string, which
                        // `ClausulaSQL` later skips.
                        int ID = Convert.ToInt32(dbs.QueryValue(-1, @"SELECT IDFILTRO FROM GFILTROPERFIL (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODPERFIL = :CODPERFIL AND 
              CODSISTEMA = :CODSISTEMA AND TABELA = :TABELA", codColigada, dataRow["CODPERFIL"], dataRow["CODSISTEMA"], tabela));
                        // Pegando cada uma das cláusulas de cada filtro.
                        Clausulas.Add(GetFilter(context, ds.Tables[tabela], ID));
                    }

                    // Convertendo data do banco de filtros para compatibilidade com os bancos de dados que utilizam padrões diferentes de formatação de data. (americano, brasileiro, etc)
                    for (int i = 0; i < Clausulas.Count; i++)
                    {
                        // Splitting on single quotes puts quoted literals at odd indexes. Any
                        // 10-character piece with `/` at positions 2 and 5 has its first two parts
                        // swapped, so `'AA/BB/CCCC'` becomes `'BB/AA/CCCC'`. The pieces are then
                        // rejoined with the quotes restored.
                        string[] sqlPart = Clausulas[i].Split('\'');
                        string sql = string.Empty;
                        for (int w = 0; w < sqlPart.Length; w++)
                        {
                            if (sqlPart[w].Trim().Length == 10 && sqlPart[w][2] == '/' && sqlPart[w][5] == '/')
                            {
                                string[] date = sqlPart[w].Trim().Split('/');
                                string mDate = date[1] + "/" + date[0] + "/" + date[2];
                                sqlPart[w] = mDate;
                            }

                            if (w == 0)
                                sql += sqlPart[w];
                            else
                                sql = sql + "'" + sqlPart[w];
                        }

                        Clausulas[i] = sql;
                    }

                    context.CodColigada = colProf;
                }

                // Joins the clauses with OR when `ConcatProfileFilterWithOr` says so, otherwise
                // with AND.
                if (ConcatProfileFilterWithOr(dbs))
                    retorno = ClausulaSQL(Clausulas, "OR");
                else
                    retorno = ClausulaSQL(Clausulas, "AND");
            }
            finally
            {
                Clausulas.Clear();
            }
            return retorno;
        }

        #endregion

        #region GetUserFilterSql

        public static string GetUserFilterSql(IDbServices dbs, int codColigada, string codUsuario, string tabela, SOLRITRAContext context)
        {
            // Unlike the profile key, no system list is included, because the user filter is
            // looked up per company, user and table only.
            string key = string.Format("{0};{1};{2};{3};{4};{5}", codColigada, codUsuario, tabela, context.CodColigada, context.CodSistema, context.CodFilial);
            var cached = CacheFilter.Get<SOLRITRAFilterCacheItem>(key);

            if (cached != null)
                return cached.Value;

            string sql = InternalGetUserFilterSql(dbs, codColigada, codUsuario, tabela, context);

            // Same pattern as the profile version: the result is cached in `finally` just before
            // it is returned, and a thrown exception caches nothing.
            try
            {
                return sql;
            }
            finally
            {
                cached = new SOLRITRAFilterCacheItem { Key = key, Value = sql };
                CacheFilter.Put(key, cached);
            }
        }

        public static string InternalGetUserFilterSql(IDbServices dbs, int codColigada, string codUsuario, string tabela, SOLRITRAContext context)
        {
            List<string> Clausulas = new List<string>();
            // The context's company is saved here and written back after the date rewrite.
            int colProf = context.CodColigada;
            string retorno = string.Empty;
            try
            {
                using (DataSet ds = new DataSet())
                {
                    // Montando tabela de schemas dinâmica com os campos da tabela, para possibilitar que a função QueryFill abaixo funcione.
                    string sqlDataSet = string.Format("SELECT * FROM {0} (NOLOCK) WHERE 0=1", CheckTableName(tabela));
                    dbs.QueryFillUnSec(ds, tabela, sqlDataSet, null);
                    // ID da tabela GFILTROUSUARIO de filtro para o usuário logado
                    int ID = Convert.ToInt32(
                        dbs.QueryValue(-1,
                                        @"SELECT IDFILTRO FROM GFILTROUSUARIO (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA 
                                          AND CODUSUARIO = :CODUSUARIO AND TABELA = :TABELA",
                                        codColigada, codUsuario, tabela));

                    // There is at most one user filter per company, user and table, so the list
                    // holds a single clause. It is empty when the id is negative.
                    Clausulas.Add(GetFilter(context, ds.Tables[tabela], ID));
                }

                // Convertendo data do banco de filtros para compatibilidade com os bancos de dados que utilizam padrões diferentes de formatação de data. (americano, brasileiro, etc)
                for (int i = 0; i < Clausulas.Count; i++)
                {
                    string[] sqlPart = Clausulas[i].Split('\'');
                    string sql = string.Empty;
                    for (int w = 0; w < sqlPart.Length; w++)
                    {
                        if (sqlPart[w].Trim().Length == 10 && sqlPart[w][2] == '/' && sqlPart[w][5] == '/')
                        {
                            string[] date = sqlPart[w].Trim().Split('/');
                            string mDate = date[1] + "/" + date[0] + "/" + date[2];
                            sqlPart[w] = mDate;
                        }

                        if (w == 0)
                            sql += sqlPart[w];
                        else
                            sql = sql + "'" + sqlPart[w];
                    }

                    Clausulas[i] = sql;
                }

                context.CodColigada = colProf;

                // With only one clause, the choice of OR or AND does not change the result;
                // `ClausulaSQL` yields `( (A))` either way.
                if (ConcatProfileFilterWithOr(dbs))
                    retorno = ClausulaSQL(Clausulas, "OR");
                else
                    retorno = ClausulaSQL(Clausulas, "AND");
            }
            finally
            {
                Clausulas.Clear();
            }
            return retorno;
        }

        #endregion

        #region ClausulaSQL

        /// <summary>
        /// Wraps each non-empty clause and ends every one with the joiner, then strips the last
        /// three characters. With `[A, "", B]` and OR, `( (A) OR (B) OR` becomes `( (A) OR (B))`.
        /// With AND, the three characters removed are `AND`, so a space is left before the closing
        /// parenthesis. If every clause is empty, the result is an empty string rather than `()`.
        /// </summary>
        private static string ClausulaSQL(List<string> Clausulas, string Condicao)
        {
            StringBuilder str = new StringBuilder();
            str.Append("(");
            foreach (string clausula in Clausulas)
                if (clausula != "")
                    str.Append(string.Format(" ({0}) {1}", clausula, Condicao));

            if (str.ToString() != "(")
            {
                str.Remove(str.Length - 3, 3);
                str.Append(")");
            }
            else
                str.Remove(0, str.Length);

            return str.ToString();
        }

        #endregion

        #region GetFilter
        private static string GetFilter(SOLRITRAContext context, DataTable table, int ID)
        {
            SOLRITRAFilterItem item = GetFilterItem(context, table, ID);
            if (item != null)
                return item.Expression.GetSQLExpression();
            else
                return string.Empty;
        }

        /// <summary>
        /// A negative id means no filter. The filter object is created with the given context and
        /// table and disposed once its item is built.
        /// </summary>
        private static SOLRITRAFilterItem GetFilterItem(SOLRITRAContext context, DataTable table, int ID)
        {
            if (ID >= 0)
            {
                using (SOLRITRAFilter filter = new SOLRITRAFilter(context, table))
                {
                    // Falls back to the given context if the constructor left `Context` unset,
                    // since filter expressions may resolve context variables.
                    if (filter.Context == null)
                        filter.Context = context;
                    var retorno = filter.GetFilter(ID, true);
                    return retorno;
                }
            }
            return null;
        }
        #endregion

        #region Concat aspas filter

        private static string[] ConcatAspas(string[] filter)
        {
            // Strips outer quotes, doubles any inner quote and wraps each code in single quotes,
            // so a code like `A'B` is written as `'A''B'` inside the IN list. Null entries are
            // left as they are.
            for (int i = 0; i < filter.Length; i++)
            {
                if (filter[i] != null)
                    filter[i] = string.Format("'{0}'", filter[i].Trim('\'').Replace("'", "''"));
            }
            return filter;
        }

        private static string CheckTableName(string tabela)
        {
            // Allows only letters, digits, underscores and dots, so a schema-qualified name like
            // `dbo.TABLE` passes. A null or empty name is returned unchanged.
            if (!string.IsNullOrEmpty(tabela) && !tabela.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.'))
                throw new ArgumentException("Nome de tabela inválido.", "tabela");
            return tabela;
        }

        #endregion

        #region Tipo de concatenação do ProfileFilter

        private static bool ConcatProfileFilterWithOr(IDbServices dbs)
        {
            var concatProfileFilterParam = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.ConcatProfileFilterWithOr,
                Resources.SLibCaptionConcatFilter,
                SystemSourceParameters.ProfileFilter, Resources.SLibEnumSysParamSourceProfileFilter,
                Resources.SLibDescriptionConcatFilter,
                false, false, false);

            // The method returns the negation of the parameter's value: when the parameter is
            // false, profile filters are joined with OR, and when it is true, with AND.
            bool concatProfileFilterWithOr = !concatProfileFilterParam.Value;

            return concatProfileFilterWithOr;
        }

        #endregion
    }
}
