using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    ///     Workflow do fluig
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigWorkflow
    {
        [DataMember]
        public int    CompanyId        { get; set; }

        [DataMember]
        public string Id               { get; set; }

        [DataMember]
        public string Description      { get; set; }
   }

    /// <summary>
    ///     Estados no workflow do fluig
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigWorkflowState
    {
        [DataMember]
        public int    CompanyId        { get; set; }

        [DataMember]
        public string ProcessId        { get; set; }

        [DataMember]
        public int    StateId          { get; set; }

        [DataMember]
        public int    Version          { get; set; }

        [DataMember]
        public string Name             { get; set; }

        [DataMember]
        public string Description      { get; set; }

    }

    /// <summary>
    ///     " Retorna informações sequenciais(Histórico) do Andamento do Processo ",
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigWorkHistory
    {

        /// <summary>
        ///     True para movimentação ativa, false para movimentação inativa.
        /// </summary>
        [DataMember]
        public bool Active { get; set; }
        
        /// <summary>
        ///     Código da empresa na qual está sendo executado o processo.
        /// </summary>
        [DataMember]
        public long CompanyId { get; set; }
        
        /// <summary>
        ///     Sequencial utilizado para garantir a ordem de chamada das taferências. (transições entre atividades).
        /// </summary>
        [DataMember]
        public int ConversionSequence { get; set; }
        
        /// <summary>
        ///     True para retorno da atividade no decorrer do processo.
        /// </summary>
        [DataMember]
        public bool IsReturn { get; set; }
        
        /// <summary>
        ///     Descrição da atividade em execução no processo.
        /// </summary>
        [DataMember]
        public string LabelActivity { get; set; }
        
        /// <summary>
        ///     Texto utilizado para descrever o retorno (quando essa opção está habilitada nas preferências de workflow de cada atividade).
        /// </summary>
        [DataMember]
        public string LabelLink { get; set; }
        
        /// <summary>
        ///     Data da movimentação.
        /// </summary>
        [DataMember]
        public System.DateTime MovementDate { get; set; }
        
        /// <summary>
        ///     Hora da Movimentação.
        /// </summary>
        [DataMember]
        public string MovementHour { get; set; }
        
        /// <summary>
        ///     Sequencial da movimentação.
        /// </summary>
        [DataMember]
        public int MovementSequence { get; set; }
        
        /// <summary>
        ///     Sequência da movimentação anterior
        /// </summary>
        [DataMember]
        public int PreviousMovementSequence { get; set; }
        
        /// <summary>
        ///     Código da instância do processo onde está sendo executado.
        /// </summary>
        [DataMember]
        public int ProcessInstanceId { get; set; }
        
        /// <summary>
        ///     Sequência da atividade.
        /// </summary>
        [DataMember]
        public int StateSequence { get; set; }
        
        /// <summary>
        ///     Código do subprocesso.
        /// </summary>
        [DataMember]
        public int SubProcessId { get; set; }
        
        /// <summary>
        ///     Sequência da thread que executou a atividade.
        /// </summary>
        [DataMember]
        public int ThreadSequence { get; set; }

        /// <summary>
        ///     Array que contém as informações referentes às tarefas de cada movimento do processo.
        /// </summary>
        [DataMember]
        public List<SOLRITRAFluigWorkHistoryTask> Tasks 
        {
            get
            {
                if (_tasks == null) _tasks = new List<SOLRITRAFluigWorkHistoryTask>();
                return _tasks;
            }
            private set
            {
                _tasks = value;
            }
        }

        private List<SOLRITRAFluigWorkHistoryTask> _tasks = null; 
    }

    /// <summary>
    ///     Dados da tarefa do historico
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigWorkHistoryTask
    {
        /// <summary>
        ///     Indica se a tarefa está ativa.
        /// </summary>
        [DataMember]
        public bool Active { get; set; }
        
        /// <summary>
        ///     Indica se o usuário corrente pode ou não pegar a tarefa. A tarefa pode estar direcionada para um grupo e cada caixa pessoal pode ter uma prioridade diferente. Parâmetro true = pode pegar a tarefa e, definido como false = não pode.
        /// </summary>
        [DataMember]
        public bool CanCurrentUserTakeTask { get; set; }
        
        /// <summary>
        ///     Id do usuário/grupo escolhido na atividade para o próximo passo que direcionou a este.
        /// </summary>
        [DataMember]
        public string ChoosedColleagueId { get; set; }
        
        /// <summary>
        ///     Sequencial da tarefa que direcionou o processo para este ponto.
        /// </summary>
        [DataMember]
        public int ChoosedSequence { get; set; }
        
        /// <summary>
        ///     Grupo ou usuário. Se esta tarefa também tiver sido direcionada para um grupo, serão apresentados o nome do grupo e o id do grupo.
        /// </summary>
        [DataMember]
        public string ColleagueId { get; set; }
        
        /// <summary>
        ///     Nome do Usuário/Grupo ou grupo do usuário.
        /// </summary>
        [DataMember]
        public string ColleagueName { get; set; }
        
        /// <summary>
        ///     Código da empresa na qual está sendo executado o processo.
        /// </summary>
        [DataMember]
        public long CompanyId { get; set; }
        
        /// <summary>
        ///     Grupo ou Usuário. Campo onde a tarefa foi direcionada. Se esta tarefa também tiver sido direcionada para um grupo, serão apresentados o nome e o id do grupo.
        /// </summary>
        [DataMember]
        public string CompleteColleagueId { get; set; }
        
        /// <summary>
        ///     Indica o método usado pela atividade, onde: 1 = direcionado para grupo, 2 = direcionado para usuário e 3 = direcionado para grupo e depois usuário.
        /// </summary>
        [DataMember]
        public int CompleteType { get; set; }
        
        /// <summary>
        ///     Texto que informa os dias de prazo que cada ação do processo tem para ser executada. Se for retornado o dia, signica que a execução da ação deve acontecer até as doze horas.
        /// </summary>
        [DataMember]
        public string DeadlineText { get; set; }
        
        /// <summary>
        ///     Nome do Destinatário ou Direcionamento da Tarefa.
        /// </summary>
        [DataMember]
        public string HistoryCompleteColleague { get; set; }
        
        /// <summary>
        ///     Observação da ação anterior.
        /// </summary>
        [DataMember]
        public string HistoryTaskObservation { get; set; }
        
        /// <summary>
        ///     Número da movimentação.
        /// </summary>
        [DataMember]
        public int MovementSequence { get; set; }
        
        /// <summary>
        ///     Número da instância do processo.
        /// </summary>
        [DataMember]
        public int ProcessInstanceId { get; set; }
        
        /// <summary>
        ///     Status da tarefa (1 = Em Andamento, 2 = Finalizado e 3 = Cancelado).
        /// </summary>
        [DataMember]
        public int Status { get; set; }
        
        [DataMember]
        public int StatusConsult { get; set; }
        
        /// <summary>
        ///     Data em que a tarefa foi executada.
        /// </summary>
        [DataMember]
        public System.DateTime TaskCompletionDate { get; set; }
        
        /// <summary>
        ///     Hora em que a tarefa foi executada.
        /// </summary>
        [DataMember]
        public int TaskCompletionHour { get; set; }
        
        /// <summary>
        ///     Observação da atividade / tarefa em processo.
        /// </summary>
        [DataMember]
        public string TaskObservation { get; set; }
        
        /// <summary>
        ///     Indica se esta tarefa foi ou não assinada pelo usuário.
        /// </summary>
        [DataMember]
        public bool TaskSigned { get; set; }
        
        /// <summary>
        ///     Sequência da transferência para a tarefa. (Transferência entre usuários/grupos).
        /// </summary>
        [DataMember]
        public int TransferredSequence { get; set; }
    }


    /// <summary>
    ///     Dados para abertura de um novo processo do fluig
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigProcessStartParams
    {
        /// <summary>
        /// Companhia em que o processo será aberto.
        /// </summary>
        [DataMember]
        public int CompanyId;
        
        /// <summary>
        /// Código do processo.
        /// </summary>
        [DataMember]
        public string ProcessId;

        /// <summary>
        /// Login do usuário que fez requisição.
        /// </summary>
        [DataMember]
        public string ColleagueId;

        /// <summary>
        /// Comentário da abertura do processo.
        /// </summary>
        [DataMember]
        public string Comments;

        /// <summary>
        /// Array que contém os campos e valores que são utilizados na ficha.
        /// </summary>
        [DataMember]
        public string[][] CardData;

        /// <summary>
        /// Usuario que iniciou o processo
        /// </summary>
        [DataMember]
        public string UserId;

        /// <summary>
        /// Finaliza a tarefa automaticamente
        /// </summary>
        [DataMember]
        public bool CompleteTask;

        /// <summary>
        /// Array com informações de anexo à serem inseridos no workflow.
        /// </summary>
        [DataMember]
        public List<SOLRITRAFluigProcessAttachment> Attachments
        {
            get
            {
                if (_attachment == null) _attachment = new List<SOLRITRAFluigProcessAttachment>();
                return _attachment;
            }
            private set
            {
                _attachment = value;
            }
        }
        
        private List<SOLRITRAFluigProcessAttachment> _attachment = null;
    }

    /// <summary>
    ///     Anexo do processo fluig
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigProcessAttachment
    {
        /// <summary>
        /// Nome do arquivo que será anexado.
        /// </summary>
        [DataMember]
        public string FileName;
        
        /// <summary>
        /// Array de byte com os dados do arquivo.
        /// </summary>
        [DataMember]
        public byte[] Data;

        /// <summary>
        /// Nome que será visualizado pelo usuário no GED.
        /// </summary>
        [DataMember]
        public string Description;
    }

    /// <summary>
    ///     Dados gerais de apontamento de uma tarefa bacth
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigProcessTaskAppointment
    {
        /// <summary>
        /// Data da execução
        /// </summary>
        [DataMember]
        public DateTime AppointmentDate;

        /// <summary>
        /// Segundos gastos na execução da atividade.
        /// </summary>
        [DataMember]
        public int AppointmentSeconds;
        
        /// <summary>
        /// Sequencial do apontamento na tarefa
        /// </summary>
        [DataMember]
        public int AppointmentSequence;
        
        /// <summary>
        /// Nome do usuário
        /// </summary>
        [DataMember]
        public string ColleagueName;
        
        /// <summary>
        /// Movimento do processo
        /// </summary>
        [DataMember]
        public int MovementSequence;
        
        /// <summary>
        /// Alocação na tarefa
        /// </summary>
        [DataMember]
        public int TransferenceSequence;
    }

    /// <summary>
    ///     Consulta a um dataset do fluig
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigDatasetConstraint
    {
        /// <summary>
        /// Tipo de constraint (muition == 5), caso seja a mesma constraint, elas serão agrupadas como um IN. Caso sejam diferentes, operador será um AND. Para operador um OR => contraintType = 2.
        /// </summary>
        [DataMember]
        public string contraintType;

        /// <summary>
        /// Campo do dataset consultado.
        /// </summary>
        [DataMember]
        public string fieldName;
                
        /// <summary>
        /// Valor final que será utilizado na consulta ao caso da constraint ser do tipo "INTERVALO".
        /// </summary>
        [DataMember]
        public string finalValue;

        /// <summary>
        /// Valor inicial que será utilizado na consulta.
        /// </summary>
        [DataMember]
        public string initialValue;

        /// <summary>
        /// Modo de busca caso seja true ou modo de igualdade caso seja false.
        /// </summary>
        [DataMember]
        public bool likeSearch;
    }

    /// <summary>
    ///     Retorno do dataset do fluig
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigDataset
    {
        /// <summary>
        ///     Nomes das colunas do dataset
        /// </summary>
        [DataMember]
        public List<string> columns;

        [DataMember]
        public List<List<string>> values;
    }

}
