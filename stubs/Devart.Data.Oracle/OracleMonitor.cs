// Stand-in de Devart.Data.Oracle.OracleMonitor (Devart dotConnect for Oracle). O original envia os eventos
// das conexões ao dbMonitor da Devart; aqui, enquanto ativo, os eventos filtrados vão para o Trace.
using System.Diagnostics;
using Devart.Common;

namespace Devart.Data.Oracle
{
    public class OracleMonitor
    {
        private static volatile OracleMonitor _active;
        private bool _isActive;

        public OracleMonitor()
        {
            Filter = MonitorEventFilter.Execute | MonitorEventFilter.Error | MonitorEventFilter.Transaction;
        }

        public MonitorEventFilter Filter { get; set; }

        /// <summary>
        /// Liga ou desliga o monitor; só um monitor fica ativo por vez.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (value)
                    _active = this;
                else if (_active == this)
                    _active = null;
            }
        }

        internal static void Notify(MonitorEventFilter kind, string text)
        {
            OracleMonitor monitor = _active;
            if (monitor != null && (monitor.Filter & kind) == kind)
                Trace.WriteLine("OracleMonitor [" + kind + "] " + text);
        }
    }
}
