// Stand-in de Devart.Data.Oracle.OracleDataAdapter (Devart dotConnect for Oracle): adapter dos comandos
// deste stand-in, com o evento RowUpdating.
using System;
using System.Data.Common;

namespace Devart.Data.Oracle
{
    public class OracleDataAdapter : DbDataAdapter
    {
        /// <summary>
        /// Antes de cada linha ser gravada pelo Update.
        /// </summary>
        public event EventHandler<RowUpdatingEventArgs> RowUpdating;

        protected override void OnRowUpdating(RowUpdatingEventArgs value)
        {
            EventHandler<RowUpdatingEventArgs> handler = RowUpdating;
            if (handler != null)
                handler(this, value);
        }
    }
}
