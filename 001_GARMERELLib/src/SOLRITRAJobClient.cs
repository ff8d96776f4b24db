using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using GARMEREL.Lib.Client;

namespace GARMEREL.Lib
{
	/// <summary>
	/// SOLRITRAJobClient
	/// </summary>
	public static class SOLRITRAJobClientOLD
	{
		private static ConcurrentDictionary<String, JobInfo> jobList = new ConcurrentDictionary<String, JobInfo>();

        /// <summary>
        /// Cria o Servidor de Job.
        /// </summary>
        /// <param name="executionID"></param>
        /// <returns><see cref="JobInfo"/></returns>
        private static JobInfo CreateJobServer(String executionID)
        {
            if (jobList.Count > 0 && jobList.ContainsKey(executionID))
            {
                return jobList[executionID];
            }
            else
            {
                JobInfo jobInfo = new JobInfo()
                {
                    Job = SOLRITRABroker.CreateServer<IRMSJobServerOLD>("SOLRITRAJobServerOLD"),
                    Data = DateTime.Now
                };

                jobList.GetOrAdd(executionID, jobInfo);
                return jobInfo;
            }
        }

        private static IRMSJobServerOLD CreateJobServer()
        {
            return SOLRITRABroker.CreateServer<IRMSJobServerOLD>("SOLRITRAJobServerOLD");
        }

        /// <summary>
        /// Executa um WorkFlow.
        /// </summary>
        /// <param name="paramsProc">Parâmetros da procedure que necessitam da execução
        /// do workFlow.</param>
        /// <returns>O id do WorkFlow.</returns>
        public static SOLRITRAJobID Execute(SOLRITRAParamsProc paramsProc)
        {
            return CreateJobServer(paramsProc.ExecutionId).Job.Execute(paramsProc);
        }

        /// <summary>
        /// Método obsoleto.
        /// </summary>
        /// <param name="dsJobData"></param>
        [Obsolete("Serviço inexistente.", false)]
        public static void ReadData(DataSet dsJobData)
        {
        }

        /// <summary>
        /// Obtém informações dos Jobs.
        /// </summary>
        /// <returns>DataSet com informações.</returns>
        public static DataSet GetJobInfo(string executionId)
        {
            DataSet returnSet = CreateJobServer(executionId).Job.GetJobInfo(executionId);

            RemoveItem(executionId);

            return returnSet;
        }
        private static void RemoveItem(string executionId)
        {
            JobInfo jobinfo;

            jobList.TryRemove(executionId, out jobinfo);

            foreach (KeyValuePair<string, JobInfo> item in jobList)
            {
                //Se o tempo de criação da informação an lista for maior que 24 horas, remove os itens
                //setando um valor fixo pode fazer a informação ser removida cedo demais, em momentos de lentidão do server
                if (item.Value.Data < DateTime.Now.AddDays(-1))
                {
                    jobList.TryRemove(item.Key, out jobinfo);
                }
            }
        }

        /// <summary>
        /// Obtém informações dos Jobs.
        /// </summary>
        /// <returns>DataSet com informações.</returns>
        [Obsolete("Utilizar a função GetJobInfo(executionID)", true)]
        public static DataSet GetJobsInfo()
        {
            return CreateJobServer().GetJobsInfo();
        }

        /// <summary>
        /// Apaga o Job.
        /// </summary>
        /// <param name="id">Id do Job.</param>
        public static void Delete(string id)
        {
            CreateJobServer().Delete(id);
        }
    }

    internal class JobInfo
    {
        public IRMSJobServerOLD Job { get; set; }

        public DateTime Data { get; set; }
    }
}
