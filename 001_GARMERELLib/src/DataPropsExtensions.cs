using System.Data;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Métodos de extensão de <see cref="DataTable"/> e <see cref="DataColumn"/> para as propriedades
    /// de <see cref="TabProps"/> e <see cref="ColProps"/>; delegam para <see cref="DataProps"/>.
    /// </summary>
    public static class DataPropsExtensions
    {
        /// <summary>Atribui propriedades da tabela em pares <see cref="TabProps"/>, valor.</summary>
        public static void SetProps(this DataTable table, params object[] values)
        {
            DataProps.SetProps(table, values);
        }

        /// <summary>Atribui propriedades da coluna <paramref name="columnName"/> em pares <see cref="ColProps"/>, valor.</summary>
        public static void SetProps(this DataTable table, string columnName, params object[] values)
        {
            DataProps.SetProps(table, columnName, values);
        }

        /// <summary>Obtém uma propriedade da coluna, ou o seu valor padrão.</summary>
        public static object GetProps(this DataColumn column, ColProps property)
        {
            return DataProps.GetProps(column, property);
        }
    }
}
