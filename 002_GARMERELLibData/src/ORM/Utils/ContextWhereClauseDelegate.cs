using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.SQL;
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.Utils
{
    /// <summary>
    /// A custom project specific sql query adapter. If the adapter is attached to a class mapper, this class mapper, 
    /// once implementing this delegate as the custom sql query provider, checks to proceed to search as much as possible 
    /// for that specific project.
    /// This is an deep handle defining what particular context the query will retrieve rows for.
    /// </summary>
    public delegate string ContextWhereClauseDelegate(IClassMapper classMapper, ref IDictionary<string, object> queryParameters, ISqlDialect sqlDialect);
}
