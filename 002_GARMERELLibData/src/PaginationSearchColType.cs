namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Tipo da coluna pesquisada na paginação: define como o valor procurado é comparado no SQL.
    /// </summary>
    public enum PaginationSearchColType
    {
        String,
        Integer,
        Decimal,
        Date
    }
}
