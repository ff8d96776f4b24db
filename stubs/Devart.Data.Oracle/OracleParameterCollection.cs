// Stand-in de Devart.Data.Oracle.OracleParameterCollection (Devart dotConnect for Oracle): os parâmetros
// de um OracleCommand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace Devart.Data.Oracle
{
    /// <summary>
    /// Name lookups ignore case and any leading ':' on either side, so "ID", ":id" and "id" find
    /// the same parameter. The string overloads of Contains, RemoveAt, GetParameter and
    /// SetParameter all go through IndexOf(string) at 262 and share this rule.
    /// </summary>
    public class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> _items = new List<OracleParameter>();
        private readonly object _syncRoot = new object();

        internal IEnumerable<OracleParameter> Items
        {
            get { return _items; }
        }

        public override int Count { get { return _items.Count; } }
        public override object SyncRoot { get { return _syncRoot; } }

        public override int Add(object value)
        {
            _items.Add(Cast(value));
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear()
        {
            _items.Clear();
        }

        public override bool Contains(object value)
        {
            return _items.Contains(value as OracleParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return _items.IndexOf(value as OracleParameter);
        }

        public override int IndexOf(string parameterName)
        {
            string name = (parameterName ?? string.Empty).TrimStart(':');
            return _items.FindIndex(p => string.Equals((p.ParameterName ?? string.Empty).TrimStart(':'), name, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            _items.Insert(index, Cast(value));
        }

        public override void Remove(object value)
        {
            _items.Remove(value as OracleParameter);
        }

        public override void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index >= 0)
                _items.RemoveAt(index);
        }

        protected override DbParameter GetParameter(int index)
        {
            return _items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0)
                throw new IndexOutOfRangeException(parameterName);
            return _items[index];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            _items[index] = Cast(value);
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            int index = IndexOf(parameterName);
            if (index < 0)
                throw new IndexOutOfRangeException(parameterName);
            _items[index] = Cast(value);
        }

        private static OracleParameter Cast(object value)
        {
            OracleParameter parameter = value as OracleParameter;
            if (parameter == null)
                throw new InvalidCastException("Só são aceitos parâmetros Devart.Data.Oracle.OracleParameter.");
            return parameter;
        }
    }
}
