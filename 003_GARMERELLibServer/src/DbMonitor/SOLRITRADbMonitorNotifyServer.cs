/*
 * Supplies a notify-server executor that turns on Devart's Oracle monitor for the shared
 * DbServices. The server hands out the executor only for aliases whose first database alias uses
 * the Oracle provider, and only when the DBMONITOR_USAR_SERVICO setting (default true) is on;
 * otherwise it returns null and no executor runs. On each Execute, the executor installs one
 * OracleMonitor if the log-update system parameter is true and none is installed yet. Stopping the
 * executor deactivates and clears that monitor.
 */
using System;
using Devart.Data.Oracle;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.DbMonitor
{
    [SOLRITRAServerInfo(typeof(Resources), "S_budbMonitorDescription", "G")]
    public class SOLRITRADbMonitorNotifyServer : SOLRITRANotifyServer
    {
        protected override Type DoGetExecutorType(String aliasName)
        {
            return CanExecute(aliasName) ? typeof(SOLRITRADbMonitorNotifyServerExecutor) : null;
        }

        private bool CanExecute(String aliasName)
        {
            DbAliasHelper dbAliasHelper = new DbAliasHelper();
            DbAlias[] dbAlias = dbAliasHelper.GetDbAlias(aliasName);
            return dbAlias.Length > 0 && dbAlias[0].DbProvider == ProviderType.Oracle &&
                   Settings.Default.GetValue(RMSCONFIGOPTIONSENUM.DBMONITOR_USAR_SERVICO, true);
        }
    }

    public class SOLRITRADbMonitorNotifyServerExecutor : SOLRITRANotifyServerExecutor
    {
        public SOLRITRADbMonitorNotifyServerExecutor(String aliasName) : base(aliasName, 1, 1)
        {
        }

        public override void Execute(Object item)
        {
            // The null check on DbMonitor keeps repeated Execute calls from replacing an active
            // monitor.
            if (SOLRITRAConvert.ToBoolean(
                SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.SPC_LOG_ATUALIZA_DBMONITOR)?.Value) &&
                DbServices.DbMonitor == null)
            {
                OracleMonitor dbmon = new OracleMonitor();
                dbmon.IsActive = true;
                dbmon.Filter = Devart.Common.MonitorEventFilter.Datadiction | Devart.Common.MonitorEventFilter.Error |
                               Devart.Common.MonitorEventFilter.Transaction |
                               Devart.Common.MonitorEventFilter.Execute;

                DbServices.DbMonitor = dbmon;
            }
        }

        protected override void DoAfterStopExecutor()
        {
            if (DbServices.DbMonitor != null)
            {
                DbServices.DbMonitor.IsActive = false;
                // Clearing the field lets a later Execute install a fresh monitor.
                DbServices.DbMonitor = null;
            }
        }
    }
}
