namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Uma ocorrência de tabela numa sentença SQL: a tabela, quantas vezes ela aparece na sentença
    /// e qual destas ocorrências (base 0) o item representa.
    /// </summary>
    public class RMSSQLTablesExtractorItem
    {
        public RMSSQLTablesExtractorItem(string tableName, string alias, int occurrences, int currentOccurrence)
        {
            TableName = tableName;
            Alias = alias;
            Occurrences = occurrences;
            CurrentOccurrence = currentOccurrence;
        }

        public string TableName { get; private set; }

        /// <summary>
        /// Apelido da tabela nesta ocorrência (o próprio nome quando não há apelido).
        /// </summary>
        public string Alias { get; private set; }
        public int Occurrences { get; internal set; }
        public int CurrentOccurrence { get; private set; }
    }
}
