using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Schema de uma consulta: as colunas do resultado (<see cref="SOLRITRASchemaItem"/>), na ordem do SELECT.
    /// </summary>
    [Serializable]
    public class SOLRITRASchemaSet : IEnumerable<SOLRITRASchemaItem>
    {
        private readonly List<SOLRITRASchemaItem> _items;

        /// <summary>
        /// Schema sem colunas.
        /// </summary>
        public static SOLRITRASchemaSet Empty
        {
            get { return new SOLRITRASchemaSet(Enumerable.Empty<SOLRITRASchemaItem>()); }
        }

        /// <summary>
        /// Schema a partir da tabela retornada por DbDataReader.GetSchemaTable().
        /// </summary>
        public SOLRITRASchemaSet(DataTable schemaTable)
        {
            if (schemaTable == null)
                throw new ArgumentNullException("schemaTable");
            _items = schemaTable.Rows.Cast<DataRow>().Select(row => new SOLRITRASchemaItem(row)).ToList();
        }

        public SOLRITRASchemaSet(IEnumerable<SOLRITRASchemaItem> items)
        {
            _items = new List<SOLRITRASchemaItem>(items ?? Enumerable.Empty<SOLRITRASchemaItem>());
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public SOLRITRASchemaItem this[int index]
        {
            get { return _items[index]; }
        }

        /// <summary>
        /// Coluna pelo nome no resultado (sem diferenciar maiúsculas), ou null.
        /// </summary>
        public SOLRITRASchemaItem this[string columnName]
        {
            get { return _items.FirstOrDefault(i => string.Equals(i.ColumnName, columnName, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool Remove(SOLRITRASchemaItem item)
        {
            return _items.Remove(item);
        }

        public IEnumerator<SOLRITRASchemaItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
