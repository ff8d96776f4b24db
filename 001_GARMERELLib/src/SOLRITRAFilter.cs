using System;
using System.Data;
using System.Globalization;
using System.Linq;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Acesso aos filtros salvos (GFILTROS/GCONDICAO), lidos pelo servidor de filtros, e utilitários de
    /// composição de filtros SQL.
    /// </summary>
    public class SOLRITRAFilter : IDisposable
    {
        private const string FilterServerId = "SOLRITRAFilterServer";
        private readonly bool _useCache = true;
        private static readonly IRMSCacheService FilterCache = CacheService.CreateTimedCache(typeof(SOLRITRAFilterItem), "SOLRITRAFilter", TimeSpan.FromMinutes(2d), false, CacheIsolation.IsolatedByDataBase, true);

        #region Construtores

        public SOLRITRAFilter()
        {
            DataBaseType = SOLRITRAFilterDbType.MSSQL;
        }

        /// <summary>
        /// Filtro da tabela no contexto informado (coligada, sistema e usuário do contexto).
        /// </summary>
        public SOLRITRAFilter(SOLRITRAContext context, DataTable table)
            : this()
        {
            Context = context;
            DataTable = table;
            if (table != null)
                TableName = table.TableName;
            if (context != null)
            {
                CodColigada = context.CodColigada;
                CodAplicacao = context.CodSistema;
                CodUsuario = context.CodUsuario;
            }
        }

        /// <param name="codColigada">Coligada do filtro.</param>
        /// <param name="tableName">Tabela (ou nome lógico, como os filtros de segurança) a que o filtro pertence.</param>
        /// <param name="codAplicacao">Sistema.</param>
        /// <param name="codUsuario">Usuário dono do filtro.</param>
        /// <param name="table">Tabela com os campos filtrados (tipos e títulos).</param>
        /// <param name="useCache">Reaproveita os filtros lidos há pouco (padrão de <see cref="GetFilter(int)"/>).</param>
        public SOLRITRAFilter(int codColigada, string tableName, string codAplicacao, string codUsuario, DataTable table, bool useCache)
            : this()
        {
            CodColigada = codColigada;
            TableName = tableName;
            CodAplicacao = codAplicacao;
            CodUsuario = codUsuario;
            DataTable = table;
            _useCache = useCache;
        }

        #endregion

        #region Propriedades

        public int CodColigada { get; set; }
        public string CodAplicacao { get; set; }
        public string CodUsuario { get; set; }
        public string TableName { get; set; }
        public DataTable DataTable { get; set; }
        public SOLRITRAContext Context { get; set; }
        public SOLRITRAFilterDbType DataBaseType { get; set; }

        #endregion

        #region Leitura de filtros

        public SOLRITRAFilterItem GetFilter(int id)
        {
            return GetFilter(id, _useCache);
        }

        /// <summary>
        /// Lê o filtro <paramref name="id"/> da coligada e monta a sua expressão; null se ele não existe.
        /// </summary>
        /// <param name="id">GFILTROS.ID.</param>
        /// <param name="useCache">Reaproveita o filtro lido há pouco (cache de 2 minutos por banco).</param>
        public SOLRITRAFilterItem GetFilter(int id, bool useCache)
        {
            string key = string.Format(CultureInfo.InvariantCulture, "{0};{1};{2};{3}", CodColigada, id, DataBaseType, TableName);
            if (useCache)
            {
                SOLRITRAFilterItem cached = FilterCache.Get<SOLRITRAFilterItem>(key);
                if (cached != null)
                    return cached;
            }

            DataSet data = SOLRITRABroker.CreateServer<IRMSFilterServer>(FilterServerId).ReadFilter(CodColigada, id);
            SOLRITRAFilterItem item = CreateItem(data, id);
            if (item != null && useCache)
                FilterCache.Put(key, item);
            return item;
        }

        /// <summary>
        /// Monta o filtro a partir das tabelas GFILTROS e GCONDICAO lidas do servidor de filtros.
        /// </summary>
        internal SOLRITRAFilterItem CreateItem(DataSet data, int id)
        {
            if (data == null || !data.Tables.Contains("GFILTROS") || data.Tables["GFILTROS"].Rows.Count == 0)
                return null;

            DataRow filter = data.Tables["GFILTROS"].Rows[0];
            SOLRITRAFilterExpression expression = SOLRITRAFilterExpression.FromConditions(
                data.Tables.Contains("GCONDICAO") ? data.Tables["GCONDICAO"] : null, DataTable, DataBaseType, CultureInfo.CurrentCulture);

            string tableName = filter.Table.Columns.Contains("TABELA") ? Convert.ToString(filter["TABELA"]) : TableName;
            string description = filter.Table.Columns.Contains("DESCRICAO") ? Convert.ToString(filter["DESCRICAO"]) : null;
            return new SOLRITRAFilterItem(CodColigada, id, description, tableName, expression);
        }

        /// <summary>
        /// SQL do filtro <paramref name="id"/> sobre a tabela informada (vazio se o filtro não existe).
        /// </summary>
        public static string GetFilterItemExpression(int codColigada, string codAplicacao, string codUsuario, DataTable table, int id)
        {
            using (SOLRITRAFilter filter = new SOLRITRAFilter(codColigada, table == null ? null : table.TableName, codAplicacao, codUsuario, table, true))
            {
                SOLRITRAFilterItem item = filter.GetFilter(id);
                return item == null ? string.Empty : item.Expression.GetSQLExpression();
            }
        }

        #endregion

        #region Composição

        /// <summary>
        /// Junta dois filtros SQL com AND; filtros vazios são ignorados.
        /// </summary>
        public static string ConcatFilters(string filter1, string filter2)
        {
            return ConcatFilters(filter1, filter2, true);
        }

        /// <summary>
        /// Junta dois filtros SQL com AND (<paramref name="useAnd"/>) ou OR, cada um entre parênteses;
        /// filtros vazios são ignorados.
        /// </summary>
        public static string ConcatFilters(string filter1, string filter2, bool useAnd)
        {
            bool empty1 = string.IsNullOrWhiteSpace(filter1);
            bool empty2 = string.IsNullOrWhiteSpace(filter2);
            if (empty1 && empty2)
                return string.Empty;
            if (empty1)
                return filter2;
            if (empty2)
                return filter1;
            return string.Format("({0}) {1} ({2})", filter1, useAnd ? "AND" : "OR", filter2);
        }

        /// <summary>
        /// Filtro no formato dos ReadView dos servidores de dados: a condição seguida dos valores dos parâmetros.
        /// </summary>
        public static object[] CreateFilter(string filter, object[] parameters)
        {
            object[] values = parameters ?? new object[0];
            return new object[] { filter }.Concat(values).ToArray();
        }

        #endregion

        public void Dispose()
        {
            DataTable = null;
            Context = null;
        }
    }
}
