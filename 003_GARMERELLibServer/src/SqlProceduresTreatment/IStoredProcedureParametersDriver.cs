using System;
using System.Data;
using System.Globalization;

namespace GARMEREL.Lib.Server.SqlProceduresTreatment
{
    /// <summary>
    /// Base dos drivers que leem, no catálogo de cada banco, os parâmetros de uma stored procedure
    /// (GetParametersFromProcedure). StoredProcedures escolhe o driver pelo banco.
    /// </summary>
    internal abstract class IStoredProcedureParametersDriver
    {
        /// <summary>
        /// Valor da coluna convertido para o tipo pedido; default(T) quando nulo.
        /// </summary>
        protected static T GetValue<T>(DataRow row, string columnName)
        {
            object value = row[columnName];
            if (value == null || value == DBNull.Value)
                return default(T);

            if (value is T)
                return (T)value;

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
