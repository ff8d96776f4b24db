using System;
using System.Data.Common;

namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// Argumentos do evento DataAdapterCreated do DbServices: o adapter recém-criado, antes do Fill/Update.
    /// </summary>
    public class DataAdapterCreatedEventArgs : EventArgs
    {
        public DataAdapterCreatedEventArgs(DbDataAdapter dataAdapter)
        {
            DataAdapter = dataAdapter;
        }

        public DbDataAdapter DataAdapter { get; private set; }
    }
}
