/*
 * Writes a log entry for each intercepted call on a server object, except property getters,
 * setters and Dispose. BuildLog receives the call's start time and error text and records timing,
 * parameters and the operation name. It has SetResultValue summarise the return value. When the
 * target is a DbServices, it also adds connection details and SQL Server statistics, then pushes
 * the item to SOLRITRAServerLogItemHelper.
 */
using Castle.DynamicProxy;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace GARMEREL.Lib.Data.Interceptors
{
    public class DbServicesInterceptor : SOLRITRABasicServerInterceptor
    {        
        protected override void BuildLog(IInvocation invocation, DateTime start, bool interceptError, string errorFull, string errorMessage)
        {
            string name = invocation.Method.Name;
            // Property accessors show up as get_/set_ methods, so these and Dispose calls produce
            // no log entry.
            if (!name.StartsWith("get_") && !name.StartsWith("set_") && string.Compare(name, "Dispose") != 0)
            {
                SOLRITRAServerLogItem log = SOLRITRAServerLogItem.Factory(true);
                log.Elapsed = DateTime.Now - start;
                log.OperationDetails = base.GetParameters(invocation);
                log.ServerOperation = name;
                if (invocation.TargetType != null)
                    log.ServerName = invocation.TargetType.Name ?? "";

                SetResultValue(invocation, log);

                DbServices dbs = invocation.InvocationTarget as DbServices;
                if (dbs != null)
                {
                    log.DatabaseName = dbs.Connection.DataSource + " # " + dbs.Connection.Database;
                    log.ServerName += ("_" + dbs.DataServerName);
                    // ServerVersion is read only on an open connection; a closed one logs just the
                    // database type followed by a semicolon.
                    if (dbs.Connection.State == ConnectionState.Open)
                        log.OSVersion = string.Format("{0}; Version {1}", dbs.DatabaseType, dbs.Connection.ServerVersion);
                    else
                        log.OSVersion = string.Format("{0};", dbs.DatabaseType);

                    log.LogData = GetSqlServerStatistics(dbs);
                    // For OpenConnection the statistics set above are replaced by dbs.Stack, so
                    // that call's entry carries the stack text instead.
                    if (invocation.Method.Name == "OpenConnection")
                    {
                        log.LogData = dbs.Stack;
                    }
                }

                log.InterceptError = interceptError;
                // HasErrors depends only on the short message, while the full error details are
                // copied even when empty.
                log.HasErrors = !string.IsNullOrEmpty(errorMessage);
                if (!string.IsNullOrEmpty(errorMessage)) log.ErrorMessage = errorMessage;
                log.ErrorDetails = errorFull;

                SOLRITRAServerLogItemHelper.PushLog(log);
            }
        }

        /// <summary>
        /// Leaves the result fields untouched when the call returned null, as a void method does.
        /// </summary>
        protected virtual void SetResultValue(IInvocation invocation, SOLRITRAServerLogItem item)
        {
            if (invocation.ReturnValue == null)
                return;

            if (invocation.ReturnValue is DataTable)
            {
                item.ResultData = SOLRITRAServerLogItemHelper.GetResult(invocation.ReturnValue);
                item.RowCount = ((DataTable)invocation.ReturnValue).Rows.Count;
                item.ColumnCount = ((DataTable)invocation.ReturnValue).Columns.Count;
                item.TableCount = 1;
            }
            else if (invocation.ReturnValue is DataSet)
            {
                StringBuilder stringBuilder = new StringBuilder();
                DataSet set = (DataSet)invocation.ReturnValue;
                stringBuilder.AppendLine(string.Format("DataSet [{0}] with '{1:000}' Tables and {2:000} Relations", set.DataSetName, set.Tables.Count, set.Relations.Count));
                // Counts are added, not assigned: tables of 3 and 5 rows add 8 to RowCount and 2
                // to TableCount.
                foreach (DataTable table1 in set.Tables)
                {
                    item.RowCount += table1.Rows.Count;
                    item.ColumnCount += table1.Columns.Count;
                    item.TableCount += 1;
                }
                item.ResultData = SOLRITRAServerLogItemHelper.GetResult(set);
            }
            else
                item.ResultData = invocation.ReturnValue?.ToString();
        }

        /// <summary>
        /// Returns one "[key] = value" line per statistics entry, or an empty string when the
        /// connection is not a SqlConnection or StatisticsEnabled is off.
        /// </summary>
        protected string GetSqlServerStatistics(DbServices dbs)
        {
            SqlConnection connection = dbs.Connection as SqlConnection;
            if (connection != null && connection.StatisticsEnabled)
            {
                StringBuilder builder = new StringBuilder();
                System.Collections.IDictionary dictionary = connection.RetrieveStatistics();
                foreach (object key in dictionary.Keys)
                {
                    builder.AppendLine(string.Format("[{0}] = {1}", key, dictionary[key]));
                }
                return builder.ToString();
            }
            return string.Empty;
        }
    }
}
