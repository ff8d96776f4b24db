namespace GARMEREL.Lib
{
    /// <summary>
    /// Cláusulas de uma sentença SELECT, na ordem em que aparecem no texto
    /// ("SELECT", "FROM", "WHERE", "GROUP BY", "ORDER BY"): o valor de cada uma é a sua posição.
    /// </summary>
    public enum SQLClause
    {
        Select = 0,
        From = 1,
        Where = 2,
        GroupBy = 3,
        OrderBy = 4
    }
}
