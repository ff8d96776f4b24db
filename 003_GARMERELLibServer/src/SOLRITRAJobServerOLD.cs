/*
 * Runs a JobTask synchronously and keeps a snapshot of its state in a process-wide cache, with one
 * DsJobs dataset per execution id. Execute saves the job before and after Start. GetJobInfo hands
 * back a copy of one cached dataset with readable status captions, then purges stale entries. A
 * static writer lock guards every cache access, shared by all instances. StartServer, StopServer,
 * Delete and Abort have empty bodies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Threading;
using System.Diagnostics;
using System.Xml.Serialization;

using GARMEREL.Lib.Cache;


namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("","")]
	public class SOLRITRAJobServerOLD: SOLRITRAServer, IRMSJobServerOLD
	{
        // desc da situação do job                                                                                                0=?
        private readonly string[] JobStatusDesc = new string[] {   "?"
                                                                    , Properties.Resources.SLibCaptionJSJobStatusDescAgendado
                                                                    , Properties.Resources.SLibCaptionJSJobStatusDescPendente
                                                                    , Properties.Resources.SLibCaptionJSJobStatusDescEmExecucao                                                                                                                                                                         // 3=Em Execução.
                                                                    , Properties.Resources.SLibCaptionJSJobStatusDescOK
                                                                    , Properties.Resources.SLibCaptionJSJobStatusDescErro
        };

        /// <summary>
        /// Being protected, instances come only from derived classes or reflection.
        /// </summary>
        protected SOLRITRAJobServerOLD()
		{
        }

        public void StartServer()
        {
                       
        }

        public void StopServer()
        {
            
        }

        public void Delete(string id)
        {
            
		}

        public void Abort(SOLRITRAParamsProc parameters)
        {
            
        }

        /// <summary>
        /// Cria e agenda um job para execução.
        /// Ao usar a cláusula NEW esta função cria um novo cliente, executa os mesmos métodos do JobTask.Start, mas não agenda o job.
        /// Este método não deverá ser remoteable pois deverá rodar localmente no cliente.
        /// </summary>
        public SOLRITRAJobID Execute(SOLRITRAParamsProc parameters)
        {
            JobTask job = new JobTask(parameters);
            return Execute(job);
        }

        /// <summary>
        /// Cria e agenda um job para ser executado.
        /// Quando este método finalizar os logs do processo ficaram acessíveis via GetLog, possibilitando ao
        /// cliente exibir informações para o usuário.
        /// Debe ser rodado no servidor (remoteable).
        /// </summary>
        /// <param name="job"></param>
        public SOLRITRAJobID Execute(JobTask job)
		{
			// Saving before Start puts the job's row, parameters and request time into the cache
			// while the job runs.
			SaveJobTask( job );

			try
			{
                job.Start();
            }
			finally
			{
				// In the finally block, the end state (times, error text, logs) is stored even
				// when Start throws. The exception still propagates and the id is not returned.
				SaveJobTask( job );
			}

			return job.ParamsProc.JobID;
		}

        /// <summary>
        /// All access takes the writer lock, including reads, so every cache operation is
        /// serialized. AcquireWriterLock throws ApplicationException if the lock is not granted
        /// within 2000 ms.
        /// </summary>
        private static readonly ReaderWriterLock serverLock = new ReaderWriterLock();
        /// <summary>
        /// Keyed by ExecutionId. Each entry is a DsJobs holding the row for that single execution.
        /// </summary>
        private static readonly IRMSCacheService cacheJobBuffer = CacheService.CreateCache(typeof(SOLRITRAJobServerOLD), "cacheJobBuffer", CacheIsolation.NoIsolation, false);


        private void SaveJobTask(JobTask jobTask)
		{
		    DsJobs dsJobs = null;
		    serverLock.AcquireWriterLock(2000);
		    try
		    {
		        // The first save for an execution id creates and caches its dataset. Later saves
		        // edit that same cached instance in place.
		        dsJobs = cacheJobBuffer.Get<DsJobs>(jobTask.ParamsProc.ExecutionId);
		        if (dsJobs == null)
		        {
		            dsJobs = new DsJobs();
		            cacheJobBuffer.Put(jobTask.ParamsProc.ExecutionId, dsJobs);
		        }

            if (dsJobs == null)
                throw new ApplicationException(Properties.Resources.SLibErrorJobServerErroInterno);

			// Reusing the existing row makes repeated saves update the job instead of adding a
			// duplicate.
			DsJobs.GJSJobsRow row = dsJobs.GJSJobs.FindByExecutionId(jobTask.ParamsProc.ExecutionId);
			if (row==null)
				row = dsJobs.GJSJobs.NewGJSJobsRow();
			
			row.ActionName = jobTask.ParamsProc.ActionName;
			row.UserName = jobTask.ParamsProc.UserName;
			row.ProcessName = jobTask.ParamsProc.ProcessName;
			row.ExecutionId = jobTask.ParamsProc.ExecutionId;
			row.ParamAssemblyName = jobTask.ParamsProc.GetType().Assembly.FullName;
			row.ParamClassName = jobTask.ParamsProc.GetType().FullName;

			// A row from NewGJSJobsRow stays detached until added, so it is added only on the
			// first save.
			if (row.RowState == DataRowState.Detached)
				dsJobs.GJSJobs.AddGJSJobsRow(row);

			foreach( DataRow r in row.GetChildRows("Jobs_Parameters_Relation") )
				r.Delete();

			PropertyInfo[] props = jobTask.ParamsProc.GetType().GetProperties();
			foreach( PropertyInfo prop in props )
			{
				// Select returns only current rows, so the parameters deleted just above no longer
				// match. Each save therefore rewrites every public property with its present
				// value. A name is skipped only if another non-deleted row already carries it.
				if (dsJobs.GJSParameters.Select( String.Format("PARAMNAME = '{0}'",prop.Name) ).Length == 0)
				{
					ParamsProcAttribute att;
					// The attribute is looked up including inherited ones. Without it, the display
					// name defaults to the property name.
					object[] attObj = prop.GetCustomAttributes(typeof(ParamsProcAttribute),true);
					if( attObj.Length == 0 )
						att = new ParamsProcAttribute(prop.Name);
					else
						att = (ParamsProcAttribute)attObj[0];

					DsJobs.GJSParametersRow row2 = (DsJobs.GJSParametersRow)dsJobs.GJSParameters.NewGJSParametersRow();

					row2.SetParentRow(row);
					row2.ExecutionId = jobTask.ParamsProc.ExecutionId;
					row2.ParamName = prop.Name;
					row2.DisplayName = att.DisplayName;
					row2.Visible = att.Visible ? 'T' : 'F';

					// Example: a DateTime property is stored as "T" and a decimal as "D". A
					// string, long or any other type falls back to "S".
					string dataType = "S";
					if( prop.PropertyType == typeof(bool) )
						dataType = "B";
					else if( prop.PropertyType == typeof(int) )
						dataType = "I";
					else if( prop.PropertyType == typeof(decimal) )
						dataType = "D";
					else if( prop.PropertyType == typeof(DateTime) )
						dataType = "T";

					row2.ParamType = dataType;
					object value = prop.GetValue(jobTask.ParamsProc, (object[])null);
					// A null or DBNull value is stored as an empty string, so ParamValue is never
					// null.
					if( value == null || value == DBNull.Value )
						value = "";
					row2.ParamValue = value.ToString();

					dsJobs.GJSParameters.Rows.Add(row2);
				}
			}
            
			row.RequestedAt = jobTask.RequestedAt;
			row.StartedAt = jobTask.StartedAt;
			row.FinishedAt = jobTask.FinishedAt;
			row.ScheduledTo = jobTask.ScheduledTo;
			row.ErrorInfo = (jobTask.ErrorInfo!=null) ? jobTask.ErrorInfo : "";
			row.Status = Convert.ToInt32(jobTask.JobStatus);
			// StatusDesc stays empty in the cache. GetJobInfo fills it only in the copy it
			// returns.
			row.StatusDesc = "";

			row.Progress = jobTask.Progress;

			// Logs are replaced wholesale on each save, one row per dictionary entry.
			foreach( DataRow r in row.GetChildRows("Jobs_Logs_Relation") )
				r.Delete();

			if( jobTask.Logs.Count > 0 )
			{

				foreach( DictionaryEntry de in jobTask.Logs )
				{
					string logName = de.Key.ToString();
					string logData = de.Value.ToString();

					DsJobs.GJSLogsRow row3 = (DsJobs.GJSLogsRow)dsJobs.GJSLogs.NewGJSLogsRow();

					row3.SetParentRow(row);
					row3.LogName = logName;
					row3.LogData = logData;
					dsJobs.GJSLogs.AddGJSLogsRow(row3);
				}
			}

			// Committing here removes the deleted child rows from the dataset and marks all rows
			// Unchanged.
			dsJobs.AcceptChanges();
		    }
		    finally
		    {
		        serverLock.ReleaseWriterLock();
		    }

		}
        		
		public DataSet GetJobInfo(string executionId)
		{
		    // Constraints are off so the merge cannot fail on key or relation checks.
		    var dsJobs = new DsJobs();
		    dsJobs.EnforceConstraints = false;

		    // The writer lock is needed because an unknown id causes an empty dataset to be put
		    // into the cache.
		    serverLock.AcquireWriterLock(2000);
		    try
		    {
		        var cachedDs = cacheJobBuffer.Get<DsJobs>(executionId);
		        if (cachedDs == null)
		        {
		            cachedDs = new DsJobs();
		            cacheJobBuffer.Put(executionId, cachedDs);
		        }
		        // Merge copies the rows into the caller's dataset, so the caption and mapping
		        // changes below never reach the cached copy.
		        dsJobs.Merge(cachedDs);
		    }
		    finally
		    {
		        serverLock.ReleaseWriterLock();
		    }

		    if (dsJobs.Tables.Count != 0)
		    {
		        // Example: a row with Status 3 gets the "Em Execucao" caption from JobStatusDesc.
		        foreach (DataRow r in dsJobs.Tables["GJSJobs"].Rows)
		            r["StatusDesc"] = JobStatusDesc[Convert.ToInt32(r["Status"])];
		        // Hidden columns are left out when the dataset is written as XML, while their
		        // values stay readable in code.
		        dsJobs.GJSJobs.StatusColumn.ColumnMapping = MappingType.Hidden;
		        dsJobs.GJSJobs.UserNameColumn.ColumnMapping = MappingType.Hidden;
		        dsJobs.GJSJobs.ExecutionIdColumn.ColumnMapping = MappingType.Hidden;
		        dsJobs.AcceptChanges();
		    }

		    // This runs after the lock is released. ClearJobs takes the lock again and also drops
		    // any empty entry that was just created for an unknown id.
		    ClearJobs();

		    return dsJobs;
		}

        /// <summary>
        /// Marks for removal every cached entry whose job table is empty, or whose first row
        /// finished more than a day ago. Example: FinishedAt at 09:00 yesterday is removed after
        /// 09:00 today. Any failure, including a lock timeout, is only traced.
        /// </summary>
        private void ClearJobs()
        {
            try
            {
                serverLock.AcquireWriterLock(2000);
                try
                {
                    List<string> jobsToRemove = new List<string>();
                    var jobs = cacheJobBuffer.GetAll<DsJobs>();
                    foreach (var itemJob in jobs)
                    {
                        DsJobs dsJobs = itemJob.Value;

                        DataTable tblJobs = dsJobs.Tables["GJSJobs"];

                        if (tblJobs.Rows.Count < 1)
                            jobsToRemove.Add(itemJob.Key);
                        else
                        {
                            if (tblJobs.Rows[0]["FinishedAt"] != DBNull.Value && Convert.ToDateTime(tblJobs.Rows[0]["FinishedAt"]).AddDays(1) < DateTime.Now)
                                jobsToRemove.Add(itemJob.Key);
                        }
                    }

                    // Keys are removed after the enumeration ends, so the cache is not changed
                    // while GetAll's result is being iterated.
                    foreach (string idJob in jobsToRemove)
                        cacheJobBuffer.ClearKey<string, DsJobs>(x => x == idJob);
                }
                finally
                {
                    serverLock.ReleaseWriterLock();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Erro ao limpar Jobs antigos - " + SOLRITRAException.GetExceptionText(ex));
            }
        }

        /// <summary>
        /// Marked obsolete with error set to true, so any call to it fails at compile time.
        /// </summary>
        [Obsolete("Utilizar agora GetJobInfo(string executionId)", true)]
        public DataSet GetJobsInfo()
        {
            DsJobs dsJobs = new DsJobs();
			return dsJobs;
        }
    
	}
}
