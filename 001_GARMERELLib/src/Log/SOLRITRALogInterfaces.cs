using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Log
{
    /// <summary>
    /// Interface que externa o objeto app, visando evitar o gerenciamento as mensagens produzidas pelo aplicativo
    /// </summary>
    public interface IRMSLogger
    {
        /// <summary>
        /// Envia uma mensagem de erro ao topico
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="par">Parametro adicional</param>
        void NotifyLogError(Exception ex, params object[] par);

        /// <summary>
        /// Envia uma mensagem de alerta ao tópico
        /// </summary>
        /// <param name="message">Mensagem que explica porque o alerta</param>
        /// <param name="par">Parametro adicional</param>
        void NotifyLogWarning(string message, params object[] par);

        /// <summary>
        /// Envia uma mensagem de alerta ao tópico
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="message">Mensagem que explica porque o alerta</param>
        /// <param name="par">Parametro adicional</param>
        void NotifyLogWarning(Exception ex, string message, params object[] par);

        /// <summary>
        /// Envia uma mensagem com informação ao tópico
        /// </summary>
        /// <param name="message">Mensagem</param>
        /// <param name="par">Parametro adicional</param>
        void NotifyLogInfo(string message, params object[] par);

        /// <summary>
        /// Busca o log de mensagens produzida pelo app
        /// </summary>
        string GetTextLog();

        /// <summary>
        /// Busca o log de mensagens produzida pelo app
        /// </summary>
        List<SOLRITRALogMessage> GetLog();
    }

    /// <summary>
    /// Interface que permite a uma class gerenciar o log de mensagens produzido pelo app
    /// </summary>
    public interface IRMSLogable
    {
        /// <summary>
        /// Fonte de prduçãoo das mensagens, tendo em vista saber qual foi a origem do log
        /// </summary>
        SOLRITRALogSource Source { get; set; }

        /// <summary>
        /// Level de controle do que será registrado em log
        /// 0 = Informações Gerais
        /// 1 = Wanings
        /// 2 = Error
        /// </summary>
        int LogLevel { get; set; }

        /// <summary>
        /// Registra uma mensagem no log
        /// </summary>
        void WriteLine(string p_Message);

        /// <summary>
        /// Método que está encarregado de configurar as regras de gerênciamento de logs
        /// </summary>
        void initializeSpecificSettings();
    }
}
