/*
 * Splits SQL text generation into a select side and an update side. The select methods return SQL
 * and hand their bind values back through an out dictionary, so the text and that dictionary must
 * be executed together. The update method instead receives the parameter dictionary from the
 * caller.
 */
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.Dapper.SQL;
using GARMEREL.Lib.Data.ORM.Utils;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    public interface IDapperSelectBuilder
    {
        IDapperConfiguration Configuration { get; }
        string SqlSelectFieldsAndOrdered(IClassMapper mapping, string[] selectedFieldNames, string[] orderFields, NameValueCollection selectedFilters, out IDictionary<string, object> parameters);
        /// <summary>
        /// Extra conditions can be supplied as ContextWhereClauseDelegate values, alongside the
        /// name/value filters.
        /// </summary>
        string SqlSelectFieldsAndOrdered(IClassMapper mapping, string[] selectedFieldNames, string[] orderFields,
            NameValueCollection selectedFilters, IEnumerable<ContextWhereClauseDelegate> customContextWhereClauses, out IDictionary<string, object> parameters);
        /// <summary>
        /// This variant takes one SqlSelectFieldsAndOrderedArgs object in place of separate
        /// arguments.
        /// </summary>
        string SqlSelectFieldsAndOrdered(SqlSelectFieldsAndOrderedArgs args, out IDictionary<string, object> parameters);
        string Count(IClassMapper mapping, NameValueCollection selectedFilters, IEnumerable<ContextWhereClauseDelegate> customContextWhereClauses, out IDictionary<string, object> parameters);
    }

    public interface IDapperUpdateBuilder
    {
        /// <summary>
        /// The values to write and the key values arrive as separate dictionaries, and
        /// contextFilters supply further conditions for the statement.
        /// </summary>
        string SqlUpdateSecure(IClassMapper classMap, bool updateControlColumns, IEnumerable<ContextWhereClauseDelegate> contextFilters, IDictionary<string, object> propertiesToUpdate, IDictionary<string, object> registerKeys, IDictionary<string, object> parameters);
    }
}
