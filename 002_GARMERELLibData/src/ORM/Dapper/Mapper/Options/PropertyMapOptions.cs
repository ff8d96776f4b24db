/*
 * Holds per-property mapping options, which at present are only the table and column names used
 * for field-level security. Each PropertyMapOptions builds its FieldLevelSecurityOptions from the
 * same PropertyMap and class mapper. Until a name is set explicitly, it is resolved on every read
 * from the property map, so it follows later changes to the column or table.
 */
using GARMEREL.Lib.Data.ORM.Dapper.Mapper.Options;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper.Options
{
    public sealed class FieldLevelSecurityOptions
    {
        private IClassMapper _mapper;
        private PropertyMap _propertyMap;

        private string _securityColumnName = null;
        private string _securityTableName = null;

        public FieldLevelSecurityOptions(PropertyMap propertyMap, IClassMapper mapper)
        {
            _mapper = mapper;
            _propertyMap = propertyMap;
        }

        public string SecurityColumnName
        {
            get
            {
                // With no explicit name, the value tracks the property's current ColumnName. For
                // example, an unconfigured property named Total yields "Total".
                if (_securityColumnName == null)
                    return _propertyMap.ColumnName;

                return _securityColumnName;
            }

            // The setter is internal, so these names are set from inside the assembly, for example
            // by PropertyMap.Column or SecurityColumn. Assigning null restores the fallback.
            internal set { _securityColumnName = value; }
        }

        public string SecurityTableName
        {
            get
            {
                if (_securityTableName == null)
                {
                    // If the property has no table of its own, the mapper's TableName is used. For
                    // example, a null property table and a mapper table "CUSTOMER" give
                    // "CUSTOMER".
                    return _propertyMap.TableName ?? _mapper.TableName;
                }

                return _securityTableName;
            }

            internal set { _securityTableName = value; }
        }
    }

    public sealed class PropertyMapOptions
    {
        private IClassMapper _mapper;
        private PropertyMap _propertyMap;

        public PropertyMapOptions(PropertyMap propertyMap, IClassMapper mapper)
        {
            _mapper = mapper;
            _propertyMap = propertyMap;
            FieldLevelSecurity = new FieldLevelSecurityOptions(_propertyMap, _mapper);
        }
        public FieldLevelSecurityOptions FieldLevelSecurity { get; internal set; }
    }
}
