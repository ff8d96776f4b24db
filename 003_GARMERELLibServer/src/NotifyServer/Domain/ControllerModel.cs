using GARMEREL.Lib.Interfaces.ORM;
using System;

namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Entidade usada pelo NotifyServer no processo de controle de afinidade dos remoteCall
    /// </summary>
    public class ControllerModel : IRMSORMDataModel
    {
        /// <summary>
        /// Retorna ou define o nome do serviço associado ao controlador .
        /// </summary>
        public string NotifyServerName { get; set; }
        /// <summary>
        /// Retorna ou define o nome do Executor associado ao controlador.
        /// </summary>
        public string ExecutorName { get; set; }
        /// <summary>
        /// Retorna ou define o nome do Servidor hospedeiro do controlador.
        /// </summary>
        public string ServerName { get; set; }
        /// <summary>
        /// Retorna ou define a data de expiração da vida do controlador.
        /// </summary>
        public DateTime LastPoolDate { get; set; }
    }
}
