/*
 * Combines the select and update builders with the rest of the SQL text an adapter needs. That
 * covers select, paging, count, insert, update and delete statements, identity and sequence
 * queries, table names, dialect capability flags and a date query. The builder also carries a
 * settable field security provider.
 */
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Interfaces.ORM;
using System.Collections.Generic;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    public interface ISqlBuilder : IDapperSelectBuilder, IDapperUpdateBuilder
    {
        string Select(IClassMapper classMap);
        /// <summary>
        /// Both paging forms wrap an existing query and receive the parameter dictionary, so they
        /// can add their own bind values to it.
        /// </summary>
        string SelectPaged(string query, int page, int resultsPerPage, IDictionary<string, object> parameters);
        string SelectList(string query, int firstResult, int maxResults, IDictionary<string, object> parameters);
        string Count(IClassMapper classMap);
        string Insert(IClassMapper classMap, bool insertControlColumns);
        string Update(IClassMapper classMap, IDictionary<string, object> parameters, bool ignoreAllKeyProperties, bool updateControlColumns);
        /// <summary>
        /// Unlike Update, which receives a parameter dictionary, Delete takes the entity and
        /// returns its dictionary through paramsDic.
        /// </summary>
        string Delete<T>(IClassMapper classMap, T entity, out IDictionary<string, object> paramsDic) where T : IRMSORMDataModel;
        string IdentitySql(IClassMapper classMap);
        /// <summary>
        /// The sequence queries chain: first the sequence name for a table, then the next or
        /// current value of that sequence.
        /// </summary>
        string GetSequenceNameSql(string tableName);
        string GetNextValueFromSequenceSql(string sequenceName);
        string GetCurrentValueFromSequenceSql(string sequenceName);
        string GetTableName(IClassMapper map);
        bool SupportsMultipleStatements();
        bool UseObjectoToControlIdentity();
        /// <summary>
        /// Some DBMS offers a query that returns the current date and time.
        /// </summary>
        /// <returns></returns>
        string GetDateQuery();
        /// <summary>
        /// The provider is settable, so it can be assigned after the builder is constructed.
        /// </summary>
        IRMSFieldSecurityProvider FieldSecurityProvider { get; set; }
    }
    
}
