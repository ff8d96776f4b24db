using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Cria o log de servidor dos processos (<see cref="IRMSServerLog"/>): pelos parâmetros do processo ou
    /// pelos identificadores do processo e da execução, via <see cref="SOLRITRAServerLog"/> (que considera os mocks de testes).
    /// </summary>
    public class SOLRITRAServerLogBuilder : IDefaultBuilder<IRMSServerLog>
    {
        public IRMSServerLog GetInstance(IDbServices dbServices, SOLRITRAParamsProc parameters)
        {
            return SOLRITRAServerLog.CreateSOLRITRAServerLog(dbServices, parameters);
        }

        public IRMSServerLog GetInstance(string processId, string executionId)
        {
            return SOLRITRAServerLog.CreateSOLRITRAServerLog(processId, executionId);
        }
    }
}
