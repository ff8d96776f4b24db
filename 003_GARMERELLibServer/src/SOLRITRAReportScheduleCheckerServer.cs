/*
 * Looks up GJOBLOG IDs for scheduled jobs, returning -1 when no row is found.
 */
using System;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAReportScheduleCheckerServer : SOLRITRAServer, IRMSReportScheduleCheckerServer
    {
        public int GetIdJobLog(string codSistema, int JobId)
        {
            InitServer();
            return Convert.ToInt32(DBS.QueryValue(-1, "SELECT IDJOBLOG FROM GJOBLOG (NOLOCK) WHERE IDPARENTQUEUE = :IDPARENTQUEUE AND CODSISTEMA = :CODSISTEMA ", JobId, codSistema));
        }

        public int GetIdJobLog(int idJob, int idJobExec)
        {
            InitServer();
            try
            {
                // Se não existir a tabela retorna logo de cara
                Convert.ToInt32(DBS.QueryValue(-1, "SELECT EXECUTEJOBSERVER FROM RRELAT (NOLOCK) WHERE 0 = 1"));

                // Se não existir o job log retorna logo de cara
                return Convert.ToInt32(DBS.QueryValue(-1, "SELECT IDJOBLOG FROM GJOBLOG (NOLOCK) WHERE IDJOBX = :JOBID AND IDJOBEXEC = :IDJOBEXEC ", idJob, idJobExec));
            }
            catch (Exception)
            {                
                return -1;
            }
        }
    }
}
