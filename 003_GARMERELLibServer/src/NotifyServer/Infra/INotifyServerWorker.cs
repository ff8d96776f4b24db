using System.Threading;

namespace GARMEREL.Lib.Server.NotifyServer.Infra
{
    /// <summary>
    /// Unidade de trabalho de um executor de notify server: cada worker tem o seu semáforo (pelo nome).
    /// </summary>
    public interface INotifyServerWorker
    {
        /// <summary>
        /// Nome do worker, único dentro do executor.
        /// </summary>
        string WorkerName { get; }

        /// <summary>
        /// Cancelamento do processamento do worker, criado a cada execução do controlador.
        /// </summary>
        CancellationTokenSource CancelationToken { get; set; }
    }
}
