namespace GARMEREL.Lib
{
    /// <summary>
    /// Resultado do envio automático das informações VALRELIN (IRMSInfoValrelinServer.TrySendAutomatic).
    /// </summary>
    public enum InfoValrelinServerResponse
    {
        /// <summary>Informações enviadas.</summary>
        Sent,
        /// <summary>Não enviadas: o envio automático não foi autorizado.</summary>
        NotAuthorized,
        /// <summary>É preciso perguntar ao usuário se autoriza o envio.</summary>
        NeedUserAuthorization,
        /// <summary>Erro no envio; a mensagem diz qual.</summary>
        Error
    }
}
