/*
 * Collects a health snapshot of the current host for the caller's database alias and keeps it in
 * one GKNOWNJOBSERVERDIAGNOSTIC row, keyed by machine name and broker port. SaveDiagnostics loads
 * or creates that row. It fills in CPU and memory load from WMI, adds the queued and running job
 * counts from GJOBXEXECUCAO, and writes the row back. The other public members find the alias's
 * SOLRITRARegisterDiagnosticExecutor to start, stop or query the periodic collection, or check
 * that the alias's database can be opened. The private helpers share diagnosticsRow, so
 * LoadDiagnostics must set it before the private SaveDiagnostics uses it.
 */
using System;
using System.Data;
using System.Management;
using GARMEREL.Lib.Jobs;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Version;
using static GARMEREL.Lib.Jobs.SOLRITRAJobServerDiagnostics;
using System.Collections.Generic;

namespace GARMEREL.Lib.Server
{
	[SOLRITRAServerInfo(typeof(Resources), "SLibServerInfoCollectDiagnostics", "G")]
	public class SOLRITRACollectDiagnosticsServer : SOLRITRAServer, IRMSCollectDiagnosticsServer
	{
		/// <summary>
		/// Row that LoadDiagnostics selects or creates; set in SetDiagnosticRow and written back by
		/// the private SaveDiagnostics, so it only holds a valid row after a load.
		/// </summary>
		private DataRow diagnosticsRow;

		public Dictionary<string, DataTable> LastDiagnostics = new Dictionary<string, DataTable>();

		static string ServerName
		{
			get
			{
				// Key shared by the diagnostics row and the job queue counts, for example machine
				// HOST01 with port 8051 gives "HOST01:8051".
				return SOLRITRAEnvironmentUtils.MachineName + ":" + Convert.ToInt32(SOLRITRABroker.Params.Port).ToString();
			}
		}

		private SOLRITRARegisterDiagnosticExecutor GetExecutor()
		{
			// Maps the caller's connection string to an alias. The method returns null when no
			// alias matches or no diagnostic executor is registered for it, and the start, stop
			// and status methods treat that as nothing to do or not running.
			string aliasName = DbAliasHelper.GetAliasForConnectionString(SOLRITRAContextManager.Principal.ConnectionString);
			if (!string.IsNullOrEmpty(aliasName))
			{
				var exec = SOLRITRARegisterDiagnosticServer.GetExecutorForAlias(aliasName);
				return exec;
			}
			return null;
		}

		public string GetVersion()
		{
			return SOLRITRAVersion.GetCompleteVersion();
		}

		public void StartColectDiagnostic()
		{
			var exec = GetExecutor();
			if (exec != null)
				exec.StartThread();
		}
		public void StopColectDiagnostic()
		{
			var exec = GetExecutor();
			if (exec != null)
				exec.StopThread();
		}


		public bool IsRunningForTheCurrentAlias()
		{
			var exec = GetExecutor();
			return exec != null && exec.IsRunning;
		}

		public bool IsFinalizingForTheCurrentAlias()
		{
			var exec = GetExecutor();
			return exec != null && exec.IsFinalizing;
		}

		public bool IsDataBaseOnline()
		{
			try
			{
				string aliasName = DbAliasHelper.GetAliasForConnectionString(SOLRITRAContextManager.Principal.ConnectionString);
				if (string.IsNullOrEmpty(aliasName))
				{
					return false;
				}
				var dbAliasHelper = new DbAliasHelper();
				DbAlias[] dbAliasNames = dbAliasHelper.GetDbAlias(aliasName);
				string aliasName2 = "";
				// Only the first alias entry is tried; an empty array, a failed open or any other
				// exception makes the method return false.
				using (var dbs = dbAliasNames[0].GetConnection(ref aliasName2))
				{
					dbs.OpenConnection();
					dbs.CloseConnection();
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Metodo que verifica as informações do servidor e salva na base
		/// </summary>
		/// <param name="destinationServerName"></param>
		public void SaveDiagnostics(string destinationServerName)
		{
			// InitServer has to run before DBS is used by the load, the counts and the update
			// below.
			InitServer();

			var jobServer = new SOLRITRAJobServerDiagnostics();

			// Must come first: it sets diagnosticsRow and loads the stored values into jobServer
			// before the fresh readings below overwrite them.
			LoadDiagnostics(jobServer);

			jobServer.PercentageOfCpuInUse = GetCpuUsage();
			jobServer.PercentageOfMemoryInUse = GetMemoryUsage();
			jobServer.ProcessesInTheQueue = GetNumberOfProcessesInTheQueue();
			jobServer.RunningProcesses = GetNumberOfRunningProcesses();
			jobServer.LastCollectedDiagnosticAt = DateTime.Now;

			SaveDiagnostics(jobServer);
		}

		private void SaveDiagnostics(SOLRITRAJobServerDiagnostics diagnostics)
		{
			diagnostics.SaveToRow(diagnosticsRow);
			DBS.QueryUpdate(diagnosticsRow.Table, "SYSTEM");
		}

		private void LoadDiagnostics(SOLRITRAJobServerDiagnostics diagnostics)
		{
			string sql = "SELECT * FROM GKNOWNJOBSERVERDIAGNOSTIC (NOLOCK) WHERE SERVERNAME = :SERVERNAME";
			using (DataTable diagnosticsTb = DBS.QuerySelect("GKNOWNJOBSERVERDIAGNOSTIC", sql, ServerName))
			{
				// Tags the table with ConflictOption.OverwriteChanges under the "@conflictOption"
				// key, for the update that SaveDiagnostics performs later on diagnosticsRow.Table.
				diagnosticsTb.ExtendedProperties["@conflictOption"] = ConflictOption.OverwriteChanges;

				SetDiagnosticRow(diagnosticsTb, diagnostics);

				diagnostics.LoadFromRow(diagnosticsRow);
			}
		}

		private void SetDiagnosticRow(DataTable table, SOLRITRAJobServerDiagnostics diagnostics)
		{
			diagnosticsRow = table.Rows.Count > 0 ? table.Rows[0] : table.NewRow();
			// A new row is still Detached. It gets the server name, is added to the table and is
			// saved at once, so the row exists in the database before LoadFromRow and before the
			// final update.
			if (diagnosticsRow.RowState == DataRowState.Detached)
			{
				diagnostics.ServerName = ServerName;
				table.Rows.Add(diagnosticsRow);
				SaveDiagnostics(diagnostics);
			}
		}

		private int? GetCpuUsage()
		{
			float cpuUsagePerc = 0;
			try
			{
				ObjectQuery winQuery = new ObjectQuery("SELECT * FROM Win32_Processor");

				int cpuUsage = 0;
				int count = 0;
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(winQuery))
				{
					foreach (ManagementObject item in searcher.Get())
					{
						cpuUsage += Convert.ToInt32(item["LoadPercentage"]);
						count++;
					}
				}

				// This is integer division before the conversion to float: loads of 40 and 45 on
				// two processors give 85 / 2 = 42. With no processor rows, count is 0, the
				// division throws and the catch returns null.
				cpuUsagePerc = cpuUsage / count;

				return Convert.ToInt32(Math.Round(cpuUsagePerc, 0));
			}
			catch (Exception)
			{
				return null;
			}
		}

		private int? GetMemoryUsage()
		{
			try
			{
				float totalVisible = 0f;
				float freePhysical = 0f;

				string memoryQuery = "SELECT * FROM Win32_OperatingSystem";

				using (var searcher = new ManagementObjectSearcher(memoryQuery))
				{
					foreach (ManagementBaseObject item in searcher.Get())
					{
						float.TryParse(item["TotalVisibleMemorySize"].ToString(), out totalVisible);
						float.TryParse(item["FreePhysicalMemory"].ToString(), out freePhysical);
					}

					// Both WMI values use the same unit, so the ratio is the used percentage:
					// 8,000,000 total and 2,000,000 free give 75. A zero total gives a non-finite
					// value whose conversion throws, so the method returns null.
					return Convert.ToInt32(Math.Round((((totalVisible - freePhysical) / totalVisible) * 100), 0));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		private int GetNumberOfProcessesInTheQueue()
		{
			string sql = @"SELECT 
						COUNT(1) FROM GJOBXEXECUCAO (NOLOCK)
					 WHERE
						SERVIDOR = :SERVIDOR AND (STATUS IS NULL OR STATUS = :STATUS)";
			// Counts the jobs assigned to this server that have no status yet or are still NotRun.
			return SOLRITRAConvert.ToInt32(DBS.QueryValue(0, sql, ServerName, (int)StatusExecution.NotRun));
		}

		private int GetNumberOfRunningProcesses()
		{
			string sql = @"SELECT 
						COUNT(1) FROM GJOBXEXECUCAO (NOLOCK)
					 WHERE
						SERVIDOR = :SERVIDOR AND STATUS = :STATUS";
			// Same count as the queue, but only for jobs whose status is Running.
			return SOLRITRAConvert.ToInt32(DBS.QueryValue(0, sql, ServerName, (int)StatusExecution.Running));
		}
	}
}
