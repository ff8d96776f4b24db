namespace GARMEREL.Lib.Jobs
{
    /// <summary>
    /// Situação de uma execução de job (coluna STATUS de GJOBXEXECUCAO).
    /// </summary>
    public enum SOLRITRAJobStatus
    {
        /// <summary>Enfileirado (job fatiado aguardando liberação).</summary>
        Enqueued = -1,
        /// <summary>Nenhum: aguardando execução.</summary>
        NotRun = 0,
        /// <summary>Executando.</summary>
        Running = 1,
        /// <summary>Finalizado com sucesso.</summary>
        Finished = 2,
        /// <summary>Cancelado.</summary>
        Canceled = 3,
        /// <summary>Parado.</summary>
        Stopped = 4,
        /// <summary>Terminou com erro.</summary>
        Error = 5,
        /// <summary>Terminou com avisos.</summary>
        Warning = 6,
        /// <summary>Falhou (servidor de jobs caiu durante a execução).</summary>
        Failed = 7
    }
}
