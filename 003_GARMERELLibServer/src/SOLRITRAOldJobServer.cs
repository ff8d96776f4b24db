/*
 * Queues a process for later execution by writing rows to the GJOBQUEUE table through DBS. Insert
 * checks the process id and the user's e-mail. Depending on action, it then adds a new queue row
 * with an id from AutoInc, rewrites an existing row, or refuses. Failures inside that choice are
 * rethrown wrapped in a message naming the step that was attempted.
 */
using System;

namespace GARMEREL.Lib.Server
{    
    [SOLRITRAServerInfoAttribute("", "")]
    public class SOLRITRAOldJobServer: SOLRITRAServer, IRMSOldJobServer
    {
        public int Insert(SOLRITRAContext context, int jobId, string Params, int action, int replaceId, DateTime scheduleTime)
        {
            int queueId = 0;
            string message = "";

            // Checked before InitServer and the e-mail lookup, so a zero id fails before any
            // database call.
            if (jobId == 0) throw new ApplicationException(String.Format(Properties.Resources.SLibValidProcessoNaoEncontrado, jobId));

            InitServer();

            // Convert.ToString turns a null result into an empty string, so a user with no e-mail
            // or no GUSUARIO row cannot queue jobs.
            if (string.IsNullOrEmpty(GetUserEmail(context.CodUsuario))) 
                throw new ApplicationException(Properties.Resources.SLibValidUsuarioSemEmail);

            try
            {
                // Action 1 always inserts; any other action inserts only when no queue row exists
                // for this process and the context's CodColigada, CodSistema and CodUsuario. For
                // example, action 2 with no existing row inserts a new one and ignores replaceId.
                if (action == 1 || !JobExists(jobId, context.CodColigada, context.CodSistema, context.CodUsuario))
                {
                    // message is set before each operation, so the catch wraps any failure with
                    // the text for the step that was running.
                    message = String.Format(Properties.Resources.SLibValidImpossivelIncluirJob, jobId);
                    queueId = AutoInc.GetNewValue(context.CodSistema, 0, "GJOBQUEUE", "GJOBQUEUE", "IDQUEUE");
                    InsertGJobQueue(queueId, jobId, Params, scheduleTime, context.CodColigada, context.CodUsuario, context.CodSistema);
                }
                else
                {
                    switch (action)
                    {
                        case 2://deleta da fila e insere um novo
                            // Returns replaceId as the queue id; the update resets STATUS to 0.
                            // Values bind in order: CodUsuario to RECMODIFIEDBY, the current time
                            // to :1, Params to :2, the schedule to :3 and replaceId to :4.
                            queueId = replaceId;
                            message = String.Format(Properties.Resources.SLibValidImpossivelAtualizarJob, jobId);

                            object ddtm = GetDBScheduleTime(scheduleTime);

                            DBS.QueryExec("UPDATE GJOBQUEUE SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE,  DATACRIACAO = :1 , PARAMS = :2 , DATAHORAAGENDADO = :3 , STATUS = 0  WHERE " +
                                "IDQUEUE = :4", new object[] { context.CodUsuario, DateTime.Now, Params, ddtm, replaceId });
                            break;
                        case 3://nao faz nada caso contrario
                            message = String.Format(Properties.Resources.SLibValidJobExistente, jobId);
                            // Thrown without text so the catch below wraps it in the job-exists
                            // message. With an existing row, an action other than 1, 2 or 3
                            // changes nothing and returns 0.
                            throw new ApplicationException();
                    }
                }
            }
            catch (Exception exc)
            {
                throw new ApplicationException(message, exc);
            }
            return queueId;
        }

        private void InsertGJobQueue( int queueId, int jobId, string Params, DateTime scheduleTime, int codColigada, string codUsuario, string codSistema )
        {
            object ddtm = GetDBScheduleTime(scheduleTime);

            DBS.OpenConnection();

            try
            {
                // PRIORIDADE and STATUS are written as 0, and codUsuario fills both RECCREATEDBY
                // and RECMODIFIEDBY after the eight numbered values.
                DBS.QueryExec("INSERT INTO GJOBQUEUE (IDQUEUE, IDPROCESSO, CODCOLIGADA, \r\n" +
                              "CODUSUARIO, CODSISTEMA, DATACRIACAO, PARAMS, PRIORIDADE, STATUS,\r\n" +
                              "DATAHORAAGENDADO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:1,:2,:3,:4,:5,:6,:7,0,0,:8, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                                      new object[]
                                          {
                                              queueId,            jobId,      codColigada,    codUsuario,
                                              codSistema,         DateTime.Now,      Params,  ddtm,
                                              codUsuario,         // RECCREATEDBY
                                              codUsuario          // RECMODIFIEDBY
                                          });
            }
            finally
            {
                DBS.CloseConnection();
            }
        }

        private static object GetDBScheduleTime(DateTime scheduleTime)
        {
            // DateTime.MinValue means no schedule and is passed as null for DATAHORAAGENDADO.
            if (scheduleTime == DateTime.MinValue)
                return null;
            else
                return scheduleTime;
        }

        private bool JobExists( int jobId, int codColigada, string codSistema, string codUsuario)
        {
            // True when at least one queue row matches, whatever its status.
            int queued = (int)DBS.QueryValue(0,
                                              "SELECT COUNT(*) FROM GJOBQUEUE (NOLOCK) WHERE " +
                                              "IDPROCESSO = :IDPROCESSO AND CODCOLIGADA = :CODCOLIGADA AND CODSISTEMA = :CODSISTEMA AND CODUSUARIO = :CODUSUARIO",
                                              new object[] { jobId, codColigada, codSistema, codUsuario });

            if (queued == 0)
                return false;

            return true;
        }


        private string GetUserEmail(string CodUsuario)
        {
            return Convert.ToString(DBS.QueryValue(null,
                                                    "SELECT EMAIL FROM GUSUARIO (NOLOCK) " +
                                                    "WHERE CODUSUARIO  = :1",
                                                    new object[] { CodUsuario }));
        }
    }
}
