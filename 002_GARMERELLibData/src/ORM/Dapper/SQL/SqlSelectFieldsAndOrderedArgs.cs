using System.Collections.Generic;
using System.Collections.Specialized;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.Utils;

namespace GARMEREL.Lib.Data.ORM.Dapper.SQL
{
    /// <summary>
    /// Argumentos de ISqlBuilder.SqlSelectFieldsAndOrdered: o mapeamento, as propriedades pedidas, a
    /// ordenação, os filtros (inclusive "$filter" OData), os filtros de contexto e quais propriedades entram.
    /// </summary>
    public class SqlSelectFieldsAndOrderedArgs
    {
        public SqlSelectFieldsAndOrderedArgs()
        {
            filteredFlags = FilteredFlags.notIgnored;
        }

        public IClassMapper mapping { get; set; }
        public string[] selectedFieldNames { get; set; }
        public string[] orderFields { get; set; }
        public NameValueCollection selectedFilters { get; set; }
        public IEnumerable<ContextWhereClauseDelegate> contextWhereClauses { get; set; }
        public FilteredFlags filteredFlags { get; set; }
    }
}
