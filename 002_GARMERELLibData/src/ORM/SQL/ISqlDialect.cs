using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using System.Collections.Generic;
using System.Runtime.ConstrainedExecution;

namespace GARMEREL.Lib.Data.ORM.SQL
{
    public interface ISqlDialect
    {
        char OpenQuote { get; }
        char CloseQuote { get; }

        string SubstringStatment { get; }

        /// <summary>
        /// In SQL Server the seperator is "; " (semicolon and space) which only supports SQL Server 2008+ aka SQL Server Denali or 
        /// KATMAI.
        /// Do not confuse with traditional SQL Server's "GO" which does not requires semicolon and not a keyword but a line separator.
        /// </summary>
        string BatchSeperator { get; }

        bool SupportsMultipleStatements { get; }
        /// <summary>
        /// Oracle does not have a auto increment control for the PK when an insert is perfomed. Setting this property 'true' 
        /// ensures that every PK must be seted before building the insert query. 
        /// This value is 'false' for all other SGBD, so we can ignore PK's setting by value.
        /// </summary>
        bool UseObjectoToControlIdentity { get; }
        char ParameterPrefix { get; }
        string EmptyExpression { get; }
        string FormatTableName(string schemaName, string tableName, string alias);
        
        string FormatColumnName(string prefix, string columnName, string alias);

        string GetIdentitySql(string tableName);

        string GetSequenceNameSql(string tableName);
        string GetNextValueFromSequenceSql(string sequenceName);
        string GetCurrentValueFromSequenceSql(string sequenceName);
        string FormatSequenceWithCurrentVal(string sequenceName);
        string FormatSequenceWithNextVal(string sequenceName);
        string GetPagingSql(string sql, int page, int resultsPerPage, IDictionary<string, object> parameters);
        string GetSetSql(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters);
        bool IsQuoted(string value);
        string QuoteString(string value);
        string FormatSQL(string sql);
        string NormalizeParameterName(string parameter);
        /// <summary>
        /// Retrives the DBMS query that returns the current date.
        /// </summary>
        /// <returns></returns>
        string GetCurrentDateSql();
        string CurrentDateTimeSql { get; }
        string NoLockStatment { get; }
    }
}
