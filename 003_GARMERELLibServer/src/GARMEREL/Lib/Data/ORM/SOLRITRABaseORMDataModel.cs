using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using GARMEREL.Lib.Interfaces.ORM;

namespace GARMEREL.Lib.Data.ORM
{
    /// <summary>
    /// Base das classes de mapeamento de tabelas do banco (ORM). Dois objetos são iguais quando são do mesmo
    /// tipo e têm os mesmos valores nas propriedades públicas; as classes derivadas podem ter outra identidade
    /// sobrescrevendo <see cref="Equals(object)"/> e <see cref="GetHashCode"/>.
    /// </summary>
    [Serializable]
    public abstract class SOLRITRABaseORMDataModel : IRMSORMDataModel
    {
        #region Variáveis

        // Propriedades públicas legíveis de cada tipo, na ordem de declaração
        private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _properties = new ConcurrentDictionary<Type, PropertyInfo[]>();

        #endregion

        #region Construtores

        protected SOLRITRABaseORMDataModel()
        {
        }

        #endregion

        #region Igualdade

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;
            if (obj == null || obj.GetType() != GetType())
                return false;

            foreach (PropertyInfo property in GetProperties(GetType()))
            {
                if (!StructuralComparisons.StructuralEqualityComparer.Equals(property.GetValue(this, null), property.GetValue(obj, null)))
                    return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = GetType().GetHashCode();
                foreach (PropertyInfo property in GetProperties(GetType()))
                    hash = (hash * 397) ^ StructuralComparisons.StructuralEqualityComparer.GetHashCode(property.GetValue(this, null));
                return hash;
            }
        }

        private static PropertyInfo[] GetProperties(Type type)
        {
            return _properties.GetOrAdd(type, t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.MetadataToken)
                .ToArray());
        }

        #endregion
    }
}
