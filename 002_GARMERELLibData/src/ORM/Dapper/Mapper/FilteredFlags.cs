namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public enum FilteredFlags
    {
        /// <summary>
        /// Not ignored propertiesMap will have the value:
        /// Property Name = "MyProperty", Column Name = "MyColumn"
        /// </summary>
        notIgnored = 1 << 1,
        /// <summary>
        /// The LookupView are applicable over entity properties not ignored and flagged as 'IsLookupView == true,
        /// having Name prop 'XXX' nad ColumnName '(SELECT 'Something' FROM Table As T WHERE T.ID = Col) As XXX'
        /// </summary>
        lookupView = 1 << 2,
        /// <summary>
        /// Propriedades exibidas nas consultas de lookup (não ignoradas, inclusive as de LookupView).
        /// </summary>
        IsLookup = 1 << 3,
        /// <summary>
        /// Propriedades persistidas pelo CRUD (não ignoradas e que não são LookupView).
        /// </summary>
        Crud = 1 << 4
    }
}
