/*
 * Reads query results one row at a time, copying each row's values into a single DataRow of a
 * one-row DataTable that is reused for every row. The constructor builds the command. OpenCursor
 * sets up the table columns and runs the reader. Read then moves forward and notifies RowRead
 * subscribers. CloseCursor and Dispose end the read.
 */
using System;
using System.Data;
using System.Data.Common;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Utils;
using Devart.Data.Oracle;

namespace GARMEREL.Lib.Data
{
    public class DbReader : IDisposable
    {
        private IDbServices _dbServices;
        private DbCommand _command;
        private DbDataReader _dataReader;
        private DataTable _table;
        public DbDataReader DataReader { get { return _dataReader; } }
        /// <summary>
        /// One row object is shared by every Read call, so holders of Row see it overwritten on the
        /// next successful read.
        /// </summary>
        private DataRow _row = null;
        public DbReader(IDbServices dbServices, String sqlText, params object[] parameters)
        {
            _dbServices = dbServices;
            _command = _dbServices.CreateCommand(sqlText, parameters);
        }
        public void OpenCursor()
        {
            if (_dbServices.SkipSchemaFromProvider)
            {
                /*
                 * Essa opção é utilizada nos PageDataControls, pois para capturar o schema 
                 * o driver do banco de dados emite um comando chamado RowSchema, e em alguns 
                 * provedores isso não participa da transação. Acontece que automaticamente 
                 * o ADO.NET fecha o cursor que estiver aberto continuando a execução utilizando 
                 * o mesmo, até podendo fechar a conexão caso não exista nenhum outro cursor 
                 * utilizando a mesma.
                 */
                _dataReader = _command.ExecuteReader();
                _table = new DataTable("DbReader");

                // Column names and CLR types come from the open reader, so the table matches its
                // field order exactly.
                for (int k = 0; k < _dataReader.FieldCount; k++)
                    _table.Columns.Add(_dataReader.GetName(k), _dataReader.GetFieldType(k));

                _row = _table.NewRow();
                _table.Rows.Add(_row);
            }
            else
            {
                // The table is built from the command's schema before execution, which is the
                // RowSchema step the comment above avoids.
                _table = _dbServices.CreateTableFromSchema("DbReader", _command, true);

                _row = _table.NewRow();
                _table.Rows.Add(_row);
                _dataReader = _command.ExecuteReader();
            }
        }
        public void CloseCursor()
        {
            // Requires OpenCursor first, since _dataReader is null until then.
            _command.Cancel();
            _dataReader.Close();
        }
        public bool Read()
        {
            bool result = false;
            if (_dataReader != null)
                result = _dataReader.Read();

            if (result)
            {
                // Values are copied by ordinal, relying on the table columns having the reader's
                // field order.
                for (int k = 0; k <= _dataReader.FieldCount - 1; k++)
                    _row[k] = _dataReader.GetValue(k);
            }

            // RowRead fires even when no row was read, and then Row still holds the previous row's
            // values.
            if (RowRead != null)
                RowRead(this, new RowReadEventArgs(_command, _row));

            return result;
        }
        public DataRow Row
        {
            get { return _row; }
        }
        public event RowReadHandler RowRead;
        public void Dispose()
        {
            if (this._command != null)
                this._command.Dispose();

            if (this._dataReader != null)
                this._dataReader.Dispose();

            if (this._table != null)
                this._table.Dispose();

            _dbServices = null;
            _command = null;
            _dataReader = null;
            _row = null;
            _table = null;
        }
    }

    /// <summary>
    /// Carries the command and the shared row.
    /// </summary>
    public class RowReadEventArgs : EventArgs
    {
        public IDbCommand Command;
        public DataRow Row;

        public RowReadEventArgs(IDbCommand command, DataRow row)
        {
            Command = command;
            Row = row;
        }
    }
}
