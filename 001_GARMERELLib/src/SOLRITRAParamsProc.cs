using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Parâmetros de execução de um processo. É a classe base dos parâmetros de todos os processos:
    /// viaja do cliente para o servidor de jobs, que a guarda junto do job e a devolve ao processo que executa.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAParamsProc
    {
        #region Construtores
        /// <summary>
        /// Construtor. Cada instância recebe um identificador de execução próprio.
        /// </summary>
        public SOLRITRAParamsProc()
        {
            ExecutionId = Guid.NewGuid().ToString();
            JobID = new SOLRITRAJobID();
            ScheduleDateTime = DateTime.MinValue;
            PrimaryKeyList = new List<object[]>();
        }
        #endregion

        #region Identificação da execução
        /// <summary>
        /// Identificador desta execução (chave do job no servidor de jobs e do log do processo).
        /// </summary>
        [DataMember]
        public string ExecutionId { get; set; }

        /// <summary>
        /// Identificador do job gerado na submissão.
        /// </summary>
        [DataMember]
        public SOLRITRAJobID JobID { get; set; }

        /// <summary>
        /// Nome da action que disparou o processo.
        /// </summary>
        [DataMember]
        public string ActionName { get; set; }

        /// <summary>
        /// Módulo da action que disparou o processo.
        /// </summary>
        [DataMember]
        public string ActionModule { get; set; }

        /// <summary>
        /// Nome do processo.
        /// </summary>
        [DataMember]
        public string ProcessName { get; set; }

        /// <summary>
        /// Nome do servidor (IRMSProcess) que executa o processo.
        /// </summary>
        [DataMember]
        public string ServerName { get; set; }

        /// <summary>
        /// Usuário que solicitou a execução.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Máquina de onde a execução foi solicitada.
        /// </summary>
        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// Contexto (coligada, sistema, usuário...) com que o processo foi submetido.
        /// </summary>
        [DataMember]
        public SOLRITRAContext Context { get; set; }

        /// <summary>
        /// Inicializa os parâmetros com o contexto de execução: guarda o contexto e o usuário que solicita.
        /// </summary>
        public void Initialize(SOLRITRAContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            Context = context;
            if (!string.IsNullOrEmpty(context.CodUsuario))
                UserName = context.CodUsuario;
        }
        #endregion

        #region Agendamento e acompanhamento
        /// <summary>
        /// Data e hora agendadas para a execução. Enquanto for futura, o job fica agendado.
        /// </summary>
        [DataMember]
        public DateTime ScheduleDateTime { get; set; }

        /// <summary>
        /// Indica se a execução é acompanhada pelo monitor de jobs.
        /// </summary>
        [DataMember]
        public bool UseJobMonitor { get; set; }

        /// <summary>
        /// Agendador que executa o processo.
        /// </summary>
        [DataMember]
        public FrameHTML.SOLRITRASchedulers Scheduler { get; set; }

        /// <summary>
        /// Indica se o monitor de jobs mostra o botão de reexecutar.
        /// </summary>
        [DataMember]
        public bool ShowReExecuteButton { get; set; }

        /// <summary>
        /// Grava os logs do processo no banco (GJOBXLOG) em vez de arquivos.
        /// </summary>
        [DataMember]
        public bool SaveLogInDatabase { get; set; }

        /// <summary>
        /// Mensagem de status (crítica) devolvida pelo processo ao fim da execução.
        /// </summary>
        [DataMember]
        public string StatusMessage { get; set; }
        #endregion

        #region Notificação
        /// <summary>
        /// Notifica o usuário pelo Fluig ao fim da execução.
        /// </summary>
        [DataMember]
        public bool NotifyFluig { get; set; }

        /// <summary>
        /// Notifica por e-mail ao fim da execução.
        /// </summary>
        [DataMember]
        public bool NotifyEmail { get; set; }

        /// <summary>
        /// Endereços que recebem a notificação por e-mail.
        /// </summary>
        [DataMember]
        public List<string> NotifyEmailList { get; set; }
        #endregion

        #region Registros selecionados
        /// <summary>
        /// Chaves primárias dos registros selecionados para o processo, uma por registro.
        /// </summary>
        [DataMember]
        public List<object[]> PrimaryKeyList { get; set; }

        /// <summary>
        /// Nomes das colunas das chaves de <see cref="PrimaryKeyList"/>, na mesma ordem.
        /// </summary>
        [DataMember]
        public string[] PrimaryKeyNames { get; set; }
        #endregion
    }
}
