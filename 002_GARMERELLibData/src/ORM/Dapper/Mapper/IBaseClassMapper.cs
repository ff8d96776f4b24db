/*
 * The contract for a per-entity mapper that holds a settable list of property maps. Callers can
 * look a map up by name, add one from reflection metadata or from a lambda selector, optionally
 * with a table name, and remove one by selector.
 */
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.Interfaces.ORM;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public interface IBaseClassMapper<TEntity, TPropertyMap> : IClassMapper
    where TPropertyMap : IPropertyMap
    {
        IList<TPropertyMap> MappedProperties { get; set; }
        TPropertyMap GetPropertyMap(string propertyName);
        /// <summary>
        /// This is the try-pattern form of GetPropertyMap: a missing name is reported through the
        /// bool result, and the map comes back through the out argument.
        /// </summary>
        bool TryGetPropertyMap(string propertyName, out TPropertyMap propertyMap);
        TPropertyMap Map(PropertyInfo propertyInfo, string tableName);
        TPropertyMap Map(Expression<Func<TEntity, object>> expression);
        TPropertyMap Map(Expression<Func<TEntity, object>> expression, string tableName);
        TPropertyMap GetPropertytMap(Expression<Func<TEntity, object>> expression);
        void UnMap(Expression<Func<TEntity, object>> expression);
    }

}
