using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Serviço que gerencia as operações de hot reload.
    /// </summary>
    public interface IRMSHotReload : IRMSServer
    {
        /// <summary>
        /// Inicia uma sessão de hot reload.
        /// </summary>
        void Start(StartParams parms);

        /// <summary>
        /// Encerra uma sessão de hot reload.
        /// </summary>
        void Stop(StopParams parms);

        /// <summary>
        /// Força o encerramento de uma sessão de hot reload, independente do status.
        /// </summary>
        void ForceStop(ForceStopParams parms);

        /// <summary>
        /// Verifica se as entidades selecionadas podem ser editadas pelo sistema corrente.
        /// </summary>
        /// <returns>Resultado da verificação.</returns>
        CheckResult Check(CheckParams parms);
    }
}
