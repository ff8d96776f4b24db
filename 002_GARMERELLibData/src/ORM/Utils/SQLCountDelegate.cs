/*
 * A callback that produces count SQL text for a given SQL dialect.
 */
using GARMEREL.Lib.Data.ORM.SQL;

namespace GARMEREL.Lib.Data.ORM.Utils
{
    public delegate string SQLCountDelegate(ISqlDialect sqlDialect);
}
