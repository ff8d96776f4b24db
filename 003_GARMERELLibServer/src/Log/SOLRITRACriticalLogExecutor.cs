using System;
using System.Diagnostics;

namespace GARMEREL.Lib.Server.Log
{
    /// <summary>
    /// Executor periódico do log crítico de um alias (iniciado por <see cref="SOLRITRACriticalLogService"/>):
    /// a cada intervalo limpa os registros antigos e agenda o job que guarda o log crítico (<see cref="SOLRITRACriticalLogServer.SendAndClear"/>).
    /// </summary>
    public class SOLRITRACriticalLogExecutor : SOLRITRAExecutorBase
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="aliasName">Alias de banco atendido.</param>
        /// <param name="poolingInterval">Intervalo entre as execuções, em minutos.</param>
        public SOLRITRACriticalLogExecutor(string aliasName, int poolingInterval) : base(aliasName, poolingInterval)
        {
        }
        #endregion

        #region SOLRITRAExecutorBase
        protected override void InternalExecute()
        {
            using (SOLRITRACriticalLogServer server = new SOLRITRACriticalLogServer())
                server.SendAndClear();
        }

        protected override void ExecuteOnException(Exception exception)
        {
            Trace.WriteLine("CriticalLog: Erro na execução do log crítico - " + exception.Message);
        }
        #endregion
    }
}
