/*
 * Turns the property names and literal values met by the base visitor into SQL pieces for one
 * class mapping. Names resolve against the mapping's non-ignored properties, pass a view-access
 * check and come back as dialect-formatted columns. Values go into the caller's parameter
 * dictionary and are replaced by parameter names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Interfaces;

namespace GARMEREL.Lib.Data.ORM.Dapper.Mapper
{
    /// <summary>
    /// Converte um "$filter" OData na cláusula WHERE do SQL gerado pelo SqlBuilder: os campos são as
    /// propriedades do mapeamento (traduzidas para as colunas), os valores viram parâmetros no dicionário da
    /// consulta e campos sem permissão de visualização não podem ser filtrados.
    /// </summary>
    public class SOLRITRADapperSyntaticTreeVisitor : BaseSOLRITRASyntacticTreeVisitor
    {
        private readonly IClassMapper _mapping;
        private readonly IDictionary<string, object> _parameters;
        private readonly ISqlDialect _dialect;
        private readonly IRMSFieldSecurityProvider _fieldSecurityProvider;

        /// <summary>
        /// Mapping, parameters and dialect are required; the security provider may be null, which
        /// turns off the view-access check.
        /// </summary>
        public SOLRITRADapperSyntaticTreeVisitor(IClassMapper mapping, IDictionary<string, object> parameters, ISqlDialect dialect, IRMSFieldSecurityProvider fieldSecurityProvider)
        {
            _mapping = mapping ?? throw new ArgumentNullException("mapping");
            _parameters = parameters ?? throw new ArgumentNullException("parameters");
            _dialect = dialect ?? throw new ArgumentNullException("dialect");
            _fieldSecurityProvider = fieldSecurityProvider;
        }

        protected override IRMSFieldSecurityProvider FieldSecurityProvider
        {
            get { return _fieldSecurityProvider; }
        }

        /// <summary>
        /// Each value is stored under a new name built from the "ODATA" prefix and the dialect. The
        /// returned name stands in the SQL for the literal, so this dictionary must go with the
        /// query.
        /// </summary>
        protected override string AddParameterValue(object value)
        {
            return _parameters.AddNewParameterAndNameIt("ODATA", value, _dialect);
        }

        protected override string GetColumnName(string propName)
        {
            IPropertyMap property = GetProperty(propName);

            // A denied field throws rather than dropping the condition. The table and column
            // checked come from the property's security options, not from the filter's name.
            if (FieldSecurityProvider != null && !_mapping.SkipCheckPropertyMapInfoForFieldLevelSecurity)
            {
                string table = property.Options.FieldLevelSecurity.SecurityTableName;
                string column = property.Options.FieldLevelSecurity.SecurityColumnName;
                if (!FieldSecurityProvider.HasViewAccess(table, column))
                    throw new SOLRITRAValidateException(string.Format("Sem permissão para filtrar pelo campo '{0}'.", propName));
            }

            return property.GetFormattedcolumnName(_dialect, false);
        }

        protected override object CustomConvertQueryValue(string propertyName, object queryValue)
        {
            // Unmapped names get the query value back unchanged instead of an error.
            IPropertyMap property = FindProperty(propertyName);
            return property == null ? queryValue : property.ParseToPersistedType(queryValue);
        }

        protected override Type GetPersistedType(string propertyName)
        {
            IPropertyMap property = FindProperty(propertyName);
            return property == null ? null : property.PropertyInfo.PropertyType;
        }

        protected override Type GetViewType(string propertyName)
        {
            // A view type from the mapping wins; otherwise the entity property type is used, or
            // null when the name is unmapped.
            return _mapping.GetViewPropertyType(propertyName) ?? GetPersistedType(propertyName);
        }

        private IPropertyMap FindProperty(string propertyName)
        {
            // Matching ignores case and skips ignored properties; when names differ only by case,
            // the first in the mapping wins.
            return _mapping.Properties.FirstOrDefault(p => !p.Ignored && string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        private IPropertyMap GetProperty(string propertyName)
        {
            IPropertyMap property = FindProperty(propertyName);
            if (property == null)
                throw new SOLRITRAValidateException(string.Format("Campo '{0}' do filtro não existe.", propertyName));
            return property;
        }
    }
}
