// Stand-in de Devart.Common.MonitorEventFilter (Devart dotConnect): eventos que o OracleMonitor registra.
using System;

namespace Devart.Common
{
    [Flags]
    public enum MonitorEventFilter
    {
        None = 0,
        Datadiction = 1,
        Error = 2,
        Transaction = 4,
        Execute = 8
    }
}
