/*
 * Builds a WHERE fragment for one value; queryParameters is passed by ref so the callback can add
 * to it or replace it.
 */
using GARMEREL.Lib.Data.ORM.SQL;
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.Utils
{
    public delegate string WhereClauseDelegate(object value, ref IDictionary<string, object> queryParameters, ISqlDialect sqlDialect);
}
