/*
 * Extends the base mapper with maps that pair an entity property with a DTO property, fixing the
 * property map type to MVVMPropertyMap.
 */
using GARMEREL.Lib.Interfaces.ORM;
using System;
using System.Linq.Expressions;
using System.Reflection;
using GARMEREL.Lib.Data.ORM.Utils;
using Microsoft.CSharp.RuntimeBinder;
using System.Collections.Concurrent;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    public interface IDTOClassMapper<TEntity, TDto> : IBaseClassMapper<TEntity, MVVMPropertyMap>, IClassMapper
    {
        /// <summary>
        /// The DTO side is given both as a PropertyInfo and as a path of name segments.
        /// </summary>
        MVVMPropertyMap Map(PropertyInfo entityPropertyInfo, PropertyInfo dtoPropertyInfo, string[] dtoPropertyFullPath, string tableName);
        MVVMPropertyMap Map(Expression<Func<TEntity, object>> expressionEntity, Expression<Func<TDto, object>> expressionOfDto);
        MVVMPropertyMap Map(Expression<Func<TEntity, object>> expressionEntity, Expression<Func<TDto, object>> expressionOfDto, string tableName);
    }
}
