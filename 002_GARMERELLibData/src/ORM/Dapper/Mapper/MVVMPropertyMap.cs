using System;
using System.Collections.Generic;
using System.Reflection;
using GARMEREL.Lib.Data.ORM.Dapper.Internal;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    /// <summary>
    /// Mapeamento de uma propriedade da entidade que também é exposta num DTO (IDTOClassMapper):
    /// além da coluna, guarda as propriedades do DTO que a representam (<see cref="PropertyMapInfos"/>),
    /// usadas pela segurança de campos. O nome público (<see cref="Name"/>) é o caminho no DTO.
    /// </summary>
    public class MVVMPropertyMap : PropertyMap
    {
        private readonly List<MVVMPropertyMapInfo> _propertyMapInfos = new List<MVVMPropertyMapInfo>();
        private readonly string _name;

        public MVVMPropertyMap(PropertyInfo entityPropertyInfo, IClassMapper classMapper, string tableName)
            : base(entityPropertyInfo, classMapper, tableName)
        {
            _name = entityPropertyInfo.Name;
        }

        /// <summary>
        /// Mapeamento ligado à propriedade do DTO do caminho informado (as partes do caminho, da raiz ao campo).
        /// </summary>
        public MVVMPropertyMap(PropertyInfo entityPropertyInfo, PropertyInfo dtoPropertyInfo, string[] dtoPropertyFullPath, IClassMapper classMapper, string tableName)
            : base(entityPropertyInfo, classMapper, tableName)
        {
            string path = dtoPropertyFullPath != null && dtoPropertyFullPath.Length > 0
                ? string.Join(".", dtoPropertyFullPath)
                : dtoPropertyInfo.Name;
            _name = path;
            AddPropertyMapInfo(path, dtoPropertyInfo.PropertyType.IsValueType ? Activator.CreateInstance(dtoPropertyInfo.PropertyType) : null);
        }

        public override string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Propriedades do DTO representadas por este mapeamento.
        /// </summary>
        public IEnumerable<MVVMPropertyMapInfo> PropertyMapInfos
        {
            get { return _propertyMapInfos; }
        }

        public MVVMPropertyMap AddPropertyMapInfo(string path, object defaultValue)
        {
            _propertyMapInfos.Add(new MVVMPropertyMapInfo(path, defaultValue));
            return this;
        }
    }
}
