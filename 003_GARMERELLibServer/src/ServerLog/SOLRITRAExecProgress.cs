/*
 * Tracks a process's step count and message. When a database service and a non-negative job id are
 * given, it writes the derived whole percentage and the message to that job execution's row in
 * GJOBXEXECUCAO. Setting MaxSteps or Steps writes only when the percentage differs from the last
 * one written. Setting ProgressMessage does the same unless ForceUpdateMessageStatus is on.
 * UpdateProgress always writes, and Dispose repeats the write once any write has happened.
 */
using System;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server.ServerLog
{
    /// <summary>
    /// Progresso da execução de um processo. Quando o processo roda como job, grava o percentual
    /// (PERCPROGRESSO) e a mensagem (MENSAGEMPROGRESSO) na execução do job (GJOBXEXECUCAO).
    /// </summary>
    public class SOLRITRAExecProgress : IRMSExecProgress
    {
        #region Campos
        private readonly IDbServices _dbs;
        private readonly int _idJob;
        private readonly int _idExecucao;
        private readonly SOLRITRAProcessSupport _processSupport;
        /// <summary>
        /// Starts at 100, so until MaxSteps is set, Steps reads directly as a percentage.
        /// </summary>
        private int _maxSteps = 100;
        private int _steps;
        /// <summary>
        /// -1 means nothing has been written yet. It makes the first Save write even at 0%, and it
        /// lets Dispose skip instances that never reached the database.
        /// </summary>
        private int _lastSavedProgress = -1;
        private string _progressMessage;
        #endregion

        #region Construtores
        protected SOLRITRAExecProgress(IDbServices dbs, int idJob, int idExecucao, SOLRITRAProcessSupport processSupport, bool forceUpdateMessageStatus)
        {
            _dbs = dbs;
            _idJob = idJob;
            _idExecucao = idExecucao;
            _processSupport = processSupport;
            ForceUpdateMessageStatus = forceUpdateMessageStatus;
        }

        /// <summary>
        /// Cria o progresso da execução <paramref name="idJob"/>/<paramref name="idExecucao"/>; com idJob negativo o progresso fica só em memória.
        /// </summary>
        public static IRMSExecProgress CreateInstance(IDbServices dbs, int idJob, int idExecucao, SOLRITRAProcessSupport processSupport, bool forceUpdateMessageStatus)
        {
            return new SOLRITRAExecProgress(dbs, idJob, idExecucao, processSupport, forceUpdateMessageStatus);
        }
        #endregion

        #region IRMSExecProgress
        public int MaxSteps
        {
            get { return _maxSteps; }
            // Changing the scale alone can move the percentage, so it goes through the same change
            // check as Steps.
            set { _maxSteps = value; Save(false); }
        }

        public int Steps
        {
            get { return _steps; }
            set { _steps = value; Save(false); }
        }

        public int Progress
        {
            get
            {
                if (_maxSteps <= 0)
                    return 0;
                // The long product keeps large step counts from overflowing before the division,
                // and the result is clamped to 0..100. For example, steps 37 and max 200 give 3700
                // / 200 = 18.
                return Math.Max(0, Math.Min(100, (int)((long)_steps * 100 / _maxSteps)));
            }
        }

        public string ProgressMessage
        {
            get { return _progressMessage; }
            // Without the force flag, a new message is written only when the percentage also
            // changed; otherwise it waits for the next write.
            set { _progressMessage = value; Save(ForceUpdateMessageStatus); }
        }

        public bool ForceUpdateMessageStatus { get; set; }

        public void UpdateProgress(int step, string progressMessage)
        {
            _steps = step;
            _progressMessage = progressMessage;
            Save(true);
        }
        #endregion

        #region Gravação
        /// <summary>
        /// Grava o progresso na execução do job quando o percentual muda (ou quando forçado).
        /// </summary>
        private void Save(bool force)
        {
            // No database service or a negative job id keeps the progress in memory only.
            if (_dbs == null || _idJob < 0)
                return;

            int progress = Progress;
            if (!force && progress == _lastSavedProgress)
                return;

            // A null message is stored as DBNull, and the modifier is the current principal's
            // name, or "$SYSTEM" when there is none.
            _dbs.QueryExec("UPDATE GJOBXEXECUCAO SET PERCPROGRESSO = :PERCPROGRESSO, MENSAGEMPROGRESSO = :MENSAGEMPROGRESSO, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE WHERE IDJOB = :IDJOB AND IDEXECUCAO = :IDEXECUCAO",
                progress, (object)_progressMessage ?? DBNull.Value, SOLRITRAContextManager.Principal?.Identity.Name ?? "$SYSTEM", _idJob, _idExecucao);
            _lastSavedProgress = progress;
        }

        public void Dispose()
        {
            // The final write stores the latest message even if the percentage never changed after
            // it.
            if (_lastSavedProgress >= 0)
                Save(true);
        }
        #endregion
    }
}
