namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Situação de uma tarefa (JobTask) do servidor de jobs antigo; o valor indexa as descrições de SOLRITRAJobServerOLD.
    /// </summary>
    public enum JobStatus
    {
        /// <summary>Nenhuma.</summary>
        None = 0,
        /// <summary>Agendada para data futura.</summary>
        Scheduled = 1,
        /// <summary>Aguardando execução.</summary>
        Pending = 2,
        /// <summary>Em execução.</summary>
        Executing = 3,
        /// <summary>Executada com sucesso.</summary>
        Ok = 4,
        /// <summary>Terminou com erro.</summary>
        Error = 5
    }
}
