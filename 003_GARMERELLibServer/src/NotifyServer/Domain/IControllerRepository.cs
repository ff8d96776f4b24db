using System;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Repositório do registro do controlador de cada serviço/executor.
    /// </summary>
    public interface IControllerRepository
    {
        /// <summary>
        /// Lê o controlador do serviço/executor, ou nulo se não há registro.
        /// </summary>
        ControllerEntity Get(string notifyServerName, string executorName);

        /// <summary>
        /// Inclui o registro do controlador.
        /// </summary>
        void Add(ControllerEntity entity);

        /// <summary>
        /// Atualiza o registro do controlador; retorna se algum registro foi alterado.
        /// </summary>
        bool Modify(ControllerEntity entity);

        /// <summary>
        /// Data/hora corrente do banco de dados.
        /// </summary>
        DateTime ServerNow();
    }
}
