using System.Data;
using System.Linq.Dynamic.Core;
using System.Collections.Generic;
using System.Text;
using System;
using GARMEREL.Lib.Properties;
using System.Linq;
namespace GARMEREL.Lib
{
    /// <summary>
    /// Classe para mapear campos utilizados em uma pesquisa SCIM(se é SCIM e quais campos estão selecionados no atributo attribues) e montar uma string de filtro.
    /// Padronizado para trabalhar com os padrões SOLRITRA.
    /// </summary>
    public class SOLRITRAApiScimQuery : SOLRITRAApiQuery
    {
        public string Attributes { get; set; }

        private string _sortBy = string.Empty;
        public string SortBy
        {
            get
            {
                return _sortBy;
            }
            set
            {
                if (value == null)
                    _sortBy = string.Empty;
                else _sortBy = value.Trim();
            }
        }

        public string SortOrder { get; set; }

        private int _startIndex = 1;
        private const int DefaultStartIndex = 1;

        public int StartIndex
        {
            get
            {
                return _startIndex > 0 ? _startIndex : SOLRITRAApiScimQuery.DefaultStartIndex;
            }
            set
            {
                _startIndex = value;
            }
        }

        private const int DefaultCount = 20;
        private int _count = DefaultCount;
        public int Count
        {
            get
            {
                return _count > 0 ? _count : DefaultCount;
            }
            set
            {
                _count = value;
            }
        }

        public bool IsScimStandard()
        {
            // Quando algum valor SCIM foi informado podemos considerar que é SCIM.
            bool result = false;

            if (!(string.IsNullOrEmpty(SortBy) &&
                (string.IsNullOrEmpty(Attributes?.Trim())) &&
                (string.IsNullOrEmpty(SortOrder?.Trim()) && StartIndex == DefaultStartIndex &&
                Count == DefaultCount)))
                result = true;

            return result;
        }

        /// <summary>
        /// <para>Obtém os campos para serem utilizados no Order By de uma pesquisa.</para>
        /// <para>Os campos são obtidos através da propriedade SortBy da classe. O mapeamento ocorre pela chave informada na variável <i>mapping</i></para>
        /// </summary>   
        /// <param name="mapping">Dicionário do mapeamento dos campos.</param>
        /// <returns>Array de strings contendo os campos para realizar o mapeamento para consulta.</returns>
        [Obsolete($"O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            $"A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface " +
            "ISqlBuilder")] // ISqlBuilder está na Data (ORM.SQL), fora do alcance da Lib
        public override string[] GetSQLFields(Dictionary<string, string[]> mapping)
        {
            // A lista será preenchida pela string em Attributes.
            if (IsScimStandard())
            {
                string[] attributes = Attributes?.Trim().Split(',');

                List<string> alFields = GetMappingFieldsList(mapping, attributes);
                return alFields.ToArray();
            }
            else
                return base.GetSQLFields(mapping);
        }

        /// <summary>
        /// <para>Obtém a string de OrderBy.</para>
        /// <para>Os campos são obtidos através da propriedade SortBy da classe. O mapeamento ocorre pela chave informada na variável <i>mapping</i></para>
        /// </summary>   
        /// <param name="mapping">Dicionário do mapeamento dos campos.</param>
        /// <returns>String com o filtro de Order By</returns>
        [Obsolete($"O mapeamento através de dicionário string string[] foi alterado para utilizar a classe ClassMapper." +
            $"A geração de código SQL a apartir de um IClassMapper é realizada a partir da interface " +
            "ISqlBuilder")] // ISqlBuilder está na Data (ORM.SQL), fora do alcance da Lib
        public override string GetSQLOrder(Dictionary<string, string[]> mapping)
        {
            if (IsScimStandard() && !string.IsNullOrEmpty(SortBy))
            {
                var sql = new StringBuilder();
                var lstSortBy = SortBy.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var lstSortOrder = new string[] { };
                if (!string.IsNullOrEmpty(SortOrder?.Trim()))
                    lstSortOrder = SortOrder.Trim().Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (lstSortBy != null)
                {
                    for (int i = 0; i < lstSortBy.Length; i++)
                    {
                        string sortingField = lstSortBy[i];
                        bool isDescending = false;
                        string field = sortingField.Trim();
                        if (i >= 0 && i < lstSortOrder.Length)
                        {
                            if (lstSortOrder[i].ToLower() == "descending")
                                isDescending = true;
                        }

                        AppendFieldNameToSQLString(ref sql, mapping, field, isDescending);
                    }
                }
                return sql.ToString();
            }
            else
                return base.GetSQLOrder(mapping);
        }

        /// <summary>
        /// <para>Obtém a string de OrderBy.</para>
        /// <para>Os campos são obtidos através da propriedade SortBy da classe. O mapeamento ocorre pela chave informada na variável <i>mapping</i></para>
        /// </summary>   
        /// <param name="table">Dicionário do mapeamento dos campos.</param>
        /// <returns>String com o filtro de Order By</returns>
        [Obsolete($"Os métodos de gerar querys SQL deverá ser utilizado a partir dos métodos homônimos " +
        $"RM.Lib.Api.Util.ApiDataServerSqlBuilder." +
        $"Após atividade de refactor estes métodos serão removidos da classe {nameof(SOLRITRAApiQuery)}")]
        public override string GetSQLOrder(DataTable table)
        {
            if (IsScimStandard() && !string.IsNullOrEmpty(SortBy))
            {
                var sql = new StringBuilder();
                var lstSortBy = SortBy.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                var lstSortOrder = new string[] { };
                if (!string.IsNullOrEmpty(SortOrder?.Trim()))
                    lstSortOrder = SortOrder.Trim().Split(',');
                for (int i = 0; i < lstSortBy.Length; i++)
                {
                    string sortingField = lstSortBy[i];
                    bool isDescending = false;
                    string field = sortingField.Trim();
                    if (i >= 0 && i < lstSortOrder.Length)
                    {
                        if (lstSortOrder[i].ToLower() == "descending")
                            isDescending = true;
                    }

                    AppendFieldNameToSQLString(ref sql, table, field, isDescending);
                }
                return sql.ToString();
            }
            else
                return base.GetSQLOrder(table);
        }

        /// <summary>
        /// Indica se o filtro contém um determinado campo.
        /// </summary>
        /// <param name="fieldName">Nome do campo</param>
        /// <param name="ignoreCase">O campo deve ser case sensitive? (Maiúsculo/Minúsculo)</param>
        /// <returns>true se contiver o campo</returns>
        public override bool ContainsField(string fieldName, bool ignoreCase = true)
        {
            if (IsScimStandard())
            {
                if (string.IsNullOrEmpty(Attributes))
                    return true;
                else
                {
                    var splitFields = Attributes.Split(',');
                    fieldName = fieldName.Trim();
                    foreach (var field in splitFields)
                        if (String.Compare(field.Trim(), fieldName, ignoreCase) == 0)
                            return true;
                    return false;
                }
            }
            else
                return base.ContainsField(fieldName, ignoreCase);
        }

        /// <summary>
        /// Obtém o tamanho esperado de uma página para consulta a partir de paginação.
        /// Consulta paginada definida na proriedade PageSize da classe RMOswenQuery
        /// </summary>
        /// <returns>Tamanho esperado da página</returns>
        public override int GetExpectedPagedSize()
        {
            if (IsScimStandard())
                return Count;
            else
                return base.GetExpectedPagedSize();
        }

        /// <summary>
        /// Obtém o maior número de registros de uma query paginada.
        /// Consulta paginada definida na proriedade PageSize da classe RMOswenQuery
        /// Adicionado + 1 para que possa identificar que existem mais registros para consulta.
        /// </summary>
        /// <returns>Tamanho maior da página</returns>
        public virtual int GetMaxRecords(SOLRITRAApiScimQuery scimQuery)
        {
            var maxRecords = 0;

            if (scimQuery.IsScimStandard())
                maxRecords = scimQuery.Count + 1;
            else
                maxRecords = scimQuery.PageSize + 1;

            return maxRecords;
        }

        /// <summary>
        /// Obtém o número do registro onde começará a busca de registros em uma query paginada.
        /// Ex: Página 2 com tamanho de 10 registros, começaria no registro número 11.
        /// </summary>
        /// <returns>Registro inicial da página</returns>
        [Obsolete("passe a utilizar o método sem o parâmetro do mesmo tipo da classe....")]
        public virtual int GetStartRecord(SOLRITRAApiScimQuery scimQuery)
        {
            var startRecord = 0;

            if (scimQuery.IsScimStandard())
                startRecord = scimQuery.StartIndex - 1;
            else
                startRecord = base.GetStartRecord();

            return startRecord;
        }

        public override int GetStartRecord()
        {
            var startRecord = 0;

            if (IsScimStandard())
                startRecord = StartIndex - 1;
            else
                startRecord = base.GetStartRecord();

            return startRecord;
        }

        /// <summary>
        /// <para>Obtém os campos para serem utilizados no <i>SELECT</i> de uma pesquisa.</para>
        /// <para>Os campos são obtidos através da propriedade Fields da classe.</para>
        /// </summary>   
        /// <remarks>Preferir o método GetSQLFields pois o mesmo pode transformar o nome do campo conforme um mapeamento.</remarks>           
        /// <returns>Array de strings contendo os campos para realizar a consulta.</returns>
        public override string[] GetSelectedFieldNames()
        {
            if (IsScimStandard())
                return Attributes?.Trim().Split(',')
                    .Select(field => field.Trim()).ToArray() ?? new string[] { };
            else
                return base.GetSelectedFieldNames();
        }

        public override string[] GetOrderFields()
        {
            if (IsScimStandard())
            {
                if (string.IsNullOrEmpty(SortOrder?.Trim()) && string.IsNullOrEmpty(SortBy))
                    return new string[] { }; // return empty collection

                if (!string.IsNullOrEmpty(SortOrder?.Trim()) && !string.IsNullOrEmpty(SortBy))
                {
                    var sortBy = SortBy.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    var sortOrder = SortOrder.Trim().Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    return TransformToGuiaDeAPIPattern(sortBy, sortOrder);
                }

                throw new Exception(Resources.SApiScimOrderByRequiredParams);
            }

            return base.GetOrderFields();
        }

        private static string[] TransformToGuiaDeAPIPattern(string[] sortBy, string[] sortOrder)
        {
            if (sortBy.Length != sortOrder.Length)
                throw new Exception(Resources.SApiScimOrderByRequiredParams);

            var orders = new string[sortBy.Length];
            for (int i = 0; i < sortBy.Length; i++)
            {
                // verify if sortOrder has "Descending" as value for prefix with "-"
                if (sortOrder[i].ToLower() == "descending")
                    orders[i] = "-" + sortBy[i];
                else
                    orders[i] = sortBy[i];
            }

            return orders;
        }
    }
}
