/*
 * Declares the adapter contract through which callers read and write IRMSORMDataModel entities,
 * plus an enum naming the adapter kind. Many operations come in overload families: one variant
 * works from the entity type or a supplied class map, and another takes caller-written SQL with a
 * parameter dictionary. The SqlBuilder and Dialect properties expose the SQL generation these
 * operations rest on.
 */
using GARMEREL.Lib.Data.ORM.Dapper;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.Dapper.SQL;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Interfaces;
using GARMEREL.Lib.Interfaces.ORM;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GARMEREL.Lib.Data.ORM
{
    public interface IRMSBaseORMAdapter
    {
        SQL.ISqlBuilder SqlBuilder { get; }
        SQL.ISqlDialect Dialect { get; }
        /// <summary>
        /// Reports which adapter kind the implementation is.
        /// </summary>
        SOLRITRAOrmAdapterType GetType { get; }
        T Get<T>(object id) where T : IRMSORMDataModel;
        T Get<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        /// <summary>
        /// Returns a single scalar from a query. The struct, IConvertible constraint limits T to
        /// value types such as numeric types, bool or DateTime.
        /// </summary>
        T GetValue<T>(string sql, IDictionary<string, object> parameters) where T : struct, IConvertible;
        void Insert<T>(IEnumerable<T> entities) where T : IRMSORMDataModel;
        void Insert<T>(IEnumerable<T> entities, IClassMapper classMap, bool insertControlColumns = true) where T : IRMSORMDataModel;
        /// <summary>
        /// A call passing only entities and classMap binds to this overload, because C# prefers a
        /// candidate that needs no default arguments. To reach the previous overload, pass
        /// insertControlColumns explicitly.
        /// </summary>
        void Insert<T>(IEnumerable<T> entities, IClassMapper classMap) where T : IRMSORMDataModel;
        void Insert<T>(IEnumerable<T> entities, string sql) where T : IRMSORMDataModel;
        object Insert<T>(T entity) where T : IRMSORMDataModel;
        object Insert<T>(T entity, IClassMapper classMap, bool insertControlColumns = true) where T : IRMSORMDataModel;
        /// <summary>
        /// This follows the same overload rule as the collection insert: a two-argument call lands
        /// here, not on the overload with insertControlColumns.
        /// </summary>
        object Insert<T>(T entity, IClassMapper classMap) where T : IRMSORMDataModel;
        object Insert<T>(T entity, string sql) where T : IRMSORMDataModel;
        bool Update<T>(T entity, bool ignoreAllKeyProperties) where T : IRMSORMDataModel;
        bool Update<T>(T entity, string sql, bool ignoreAllKeyProperties) where T : IRMSORMDataModel;
        bool Update<T>(T entity, IClassMapper classMap, bool ignoreAllKeyProperties = false) where T : IRMSORMDataModel;
        /// <summary>
        /// A call with entity, classMap and ignoreAllKeyProperties binds to the previous overload,
        /// since that one needs no defaults. To reach this one, pass updateControlColumns as well.
        /// </summary>
        bool Update<T>(T entity, IClassMapper classMap, bool ignoreAllKeyProperties = false, bool updateControlColumns = true) where T : IRMSORMDataModel;
        bool Update<T>(IEnumerable<T> entities, bool ignoreAllKeyProperties) where T : IRMSORMDataModel;
        bool Update<T>(IEnumerable<T> entities, string sql, bool ignoreAllKeyProperties) where T : IRMSORMDataModel;
        bool Update<T>(IEnumerable<T> entities, IClassMapper classMap, bool ignoreAllKeyProperties = false) where T : IRMSORMDataModel;
        /// <summary>
        /// This follows the same binding rule as the single-entity pair: updateControlColumns must
        /// be passed to select this overload.
        /// </summary>
        bool Update<T>(IEnumerable<T> entities, IClassMapper classMap, bool ignoreAllKeyProperties = false, bool updateControlColumns = true) where T : IRMSORMDataModel;
        bool Delete<T>(T entity) where T : IRMSORMDataModel;
        bool Delete<T>(T entity, IClassMapper classMap) where T : IRMSORMDataModel;
        /// <summary>
        /// This overload takes no entity; the SQL text and parameters alone decide what is deleted.
        /// </summary>
        bool Delete<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        IEnumerable<T> GetAll<T>(IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        IEnumerable<T> GetAll<T>(string sql, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        /// <summary>
        /// Rows are addressed by page number and page size here, while GetList addresses them by a
        /// first-row offset and a maximum count.
        /// </summary>
        IEnumerable<T> GetPage<T>(int page, int resultsPerPage, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        IEnumerable<T> GetPage<T>(string sql, int page, int resultsPerPage, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        /// <summary>
        /// The field names to show, the ordering fields and the name/value filters are passed as
        /// plain strings rather than as a prepared statement.
        /// </summary>
        IEnumerable<T> GetList<T>(string[] fieldsToShow, string[] fieldsOrder, NameValueCollection filterValues, int firstResult, int maxResults, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        IEnumerable<T> GetList<T>(string sql, int firstResult, int maxResults, IDictionary<string, object> parameters = null) where T : IRMSORMDataModel;
        int Count<T>() where T : IRMSORMDataModel;
        int Count<T>(string sql, IDictionary<string, object> parameters) where T : IRMSORMDataModel;
    }

    /// <summary>
    /// The values are pinned explicitly to 0 and 1, so stored or compared numbers stay stable if
    /// the members are reordered.
    /// </summary>
    public enum SOLRITRAOrmAdapterType
    {
        Dapper = 0,
        EntityFramework = 1
    }
}
