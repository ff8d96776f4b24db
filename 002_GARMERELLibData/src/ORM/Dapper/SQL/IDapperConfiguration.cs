/*
 * Declares what an adapter reads from its configuration: a default mapper type, mapping
 * assemblies, the SQL dialect, class map lookup by runtime Type or generic argument, a cache reset
 * and a GUID source.
 */
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Interfaces.ORM;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GARMEREL.Lib.Data.ORM.Dapper.SQL
{
    public interface IDapperConfiguration
    {
        Type DefaultMapper { get; }
        IList<Assembly> MappingAssemblies { get; }
        ISqlDialect Dialect { get; }
        IClassMapper GetMap(Type entityType);
        IClassMapper GetMap<T>() where T : IRMSORMDataModel;
        void ClearCache();
        Guid GetNextGuid();
    }
}
