namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Campo complementar de uma tabela (linha de GDEFCOMPL).
    /// </summary>
    public class SOLRITRAUserField
    {
        public SOLRITRAUserField(string fieldName, string description, object defaultValue)
        {
            FieldName = fieldName;
            Description = description;
            DefaultValue = defaultValue;
        }

        /// <summary>
        /// Nome da coluna na tabela complementar (GDEFCOMPL.NOMECOLUNA).
        /// </summary>
        public string FieldName { get; private set; }

        /// <summary>
        /// Descrição do campo (GDEFCOMPL.DESCRICAO).
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// Valor padrão do campo (GDEFCOMPL.VALORDEFAULT), como gravado; null quando não há.
        /// "$HOJE" indica a data do dia, resolvida por quem aplica o valor.
        /// </summary>
        public object DefaultValue { get; private set; }
    }
}
