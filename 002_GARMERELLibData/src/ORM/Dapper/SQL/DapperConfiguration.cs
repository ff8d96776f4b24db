using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GARMEREL.Lib.Data.ORM.Dapper.Mapper;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Interfaces.ORM;

namespace GARMEREL.Lib.Data.ORM.Dapper.SQL
{
    /// <summary>
    /// Configuração do ORM Dapper para um dialeto: localiza o mapeamento (IClassMapper) de cada entidade
    /// entre as classes de mapeamento dos assemblies carregados e o guarda em cache.
    /// </summary>
    public class DapperConfiguration : IDapperConfiguration
    {
        private static readonly ConcurrentDictionary<Type, IClassMapper> Maps = new ConcurrentDictionary<Type, IClassMapper>();

        public DapperConfiguration(ISqlDialect dialect)
        {
            Dialect = dialect ?? throw new ArgumentNullException("dialect");
        }

        public ISqlDialect Dialect { get; private set; }

        /// <summary>
        /// Classe de mapeamento usada para entidades sem mapeamento próprio: não há uma padrão, o mapeamento
        /// precisa existir (classe com construtor sem parâmetros que implementa IClassMapper).
        /// </summary>
        public Type DefaultMapper
        {
            get { return null; }
        }

        /// <summary>
        /// Assemblies onde os mapeamentos são procurados: os carregados no domínio, exceto os do framework.
        /// </summary>
        public IList<Assembly> MappingAssemblies
        {
            get
            {
                return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && !a.GlobalAssemblyCache)
                    .ToList();
            }
        }

        public IClassMapper GetMap<T>() where T : IRMSORMDataModel
        {
            return GetMap(typeof(T));
        }

        public IClassMapper GetMap(Type entityType)
        {
            return Maps.GetOrAdd(entityType, FindMap);
        }

        public void ClearCache()
        {
            Maps.Clear();
        }

        /// <summary>
        /// Guid sequencial (COMB): os últimos 6 bytes vêm da data e hora, o que mantém os índices ordenados.
        /// </summary>
        public Guid GetNextGuid()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            DateTime now = DateTime.UtcNow;
            DateTime baseDate = new DateTime(1900, 1, 1);
            byte[] days = BitConverter.GetBytes((now - baseDate).Days);
            byte[] msecs = BitConverter.GetBytes((long)(now.TimeOfDay.TotalMilliseconds / 3.333333));
            Array.Reverse(days);
            Array.Reverse(msecs);
            Array.Copy(days, days.Length - 2, bytes, bytes.Length - 6, 2);
            Array.Copy(msecs, msecs.Length - 4, bytes, bytes.Length - 4, 4);
            return new Guid(bytes);
        }

        private IClassMapper FindMap(Type entityType)
        {
            foreach (Assembly assembly in MappingAssemblies)
            {
                Exception[] errors;
                IEnumerable<Type> candidates = assembly.GetLoadableTypes(
                    t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && typeof(IClassMapper).IsAssignableFrom(t) &&
                         t.GetConstructor(Type.EmptyTypes) != null && MapsEntity(t, entityType),
                    out errors);

                Type mapperType = candidates.FirstOrDefault();
                if (mapperType != null)
                    return (IClassMapper)Activator.CreateInstance(mapperType);
            }

            throw new SOLRITRAApplicationException(string.Format("Não há mapeamento (IClassMapper) para a entidade '{0}'.", entityType.FullName), false);
        }

        /// <summary>
        /// A classe de mapeamento é de <paramref name="entityType"/>: tem o tipo como argumento genérico de uma base.
        /// </summary>
        private static bool MapsEntity(Type mapperType, Type entityType)
        {
            for (Type type = mapperType; type != null && type != typeof(object); type = type.BaseType)
                if (type.IsGenericType && type.GetGenericArguments()[0] == entityType)
                    return true;
            return false;
        }
    }
}
