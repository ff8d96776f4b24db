using System;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Definie a entidade usada pelo NOtifyServer para verificar o processo de contorle de afinidade dos executores.
    /// </summary>
    public class ExecutionContext
    {
        /// <summary>
        /// Retorna ou informa o id do Banco de dados da Camada de DAO.
        /// </summary>
        public string DatabaseId { get; set; }
        /// <summary>
        /// Retorna ou informa a entidade de contorle de afinidade.
        /// </summary>
        public ControllerEntity Entity { get; set; }

        /// <summary>
        /// Retorna ou informa o nome do servidor corrente.
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// Retorna ou informa a hora atual no banco de dados da camada de DAO.
        /// </summary>
        public DateTime CurrentDate { get; set; }
        /// <summary>
        /// Retorna ou informa o NotifyServerName.
        /// </summary>
        public string NotifyServerName { get; set; }
        /// <summary>
        /// Retorna ou informa o ExecutorName.
        /// </summary>
        public string ExecutorName { get; set; }
        /// <summary>
        /// Retorna o intervalo de expiração de controlador.
        /// </summary>
        public int ExpiredInterval { get; set; }
    }
}
