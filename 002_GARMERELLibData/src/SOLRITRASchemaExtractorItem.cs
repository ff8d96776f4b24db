namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Uma coluna da lista do SELECT, como escrita no texto: o nome no resultado, a origem
    /// ("TABELA.COLUNA") quando a expressão é uma coluna de tabela e a expressão a usar num filtro (WHERE)
    /// sobre ela.
    /// </summary>
    public class SOLRITRASchemaExtractorItem
    {
        public SOLRITRASchemaExtractorItem(string columnName, string origin, string tokenForFilter, bool isGeneratedByFunction)
        {
            ColumnName = columnName;
            Origin = origin;
            TokenForFilter = tokenForFilter;
            IsGeneratedByFunction = isGeneratedByFunction;
        }

        public string ColumnName { get; private set; }

        /// <summary>
        /// "TABELA.COLUNA" de origem, ou null se a coluna é calculada ou a tabela não pôde ser determinada.
        /// </summary>
        public string Origin { get; private set; }

        /// <summary>
        /// Expressão do SELECT que produz a coluna (ex.: "F.NOME" em "F.NOME AS NOMEFUNC"): é o que um filtro
        /// precisa usar, já que o apelido não vale no WHERE.
        /// </summary>
        public string TokenForFilter { get; private set; }

        /// <summary>
        /// A coluna é o resultado de uma função ou expressão, e não uma coluna de tabela.
        /// </summary>
        public bool IsGeneratedByFunction { get; private set; }
    }
}
