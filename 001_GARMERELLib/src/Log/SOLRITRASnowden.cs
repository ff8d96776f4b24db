using System;
using System.Diagnostics;
using System.Threading;
using GARMEREL.Lib.Monitoring.Tracklog;
using Newtonsoft.Json;

namespace GARMEREL.Lib.Log
{
    /// <summary>
    /// Log crítico (Snowden). Cada registro (<see cref="SOLRITRASnowdenLog"/>) é gravado localmente, uma linha JSON
    /// por registro, em "CriticalLog/CriticalLog_aaaaMMdd.log" da pasta de log, e escrito no trace.
    /// Nada é enviado ao serviço de telemetria do fornecedor: o envio é do servidor do log crítico.
    /// </summary>
    public static class SOLRITRASnowden
    {
        #region Constantes

        internal const string CriticalLogFolder = "CriticalLog";
        internal const string CriticalLogPrefix = "CriticalLog";

        #endregion

        #region Métodos

        /// <summary>
        /// Registra um erro crítico.
        /// </summary>
        /// <param name="message">Mensagem do erro.</param>
        /// <param name="dados">Dados no momento do erro.</param>
        /// <param name="stackTrace">Pilha do erro; sem ela, grava a pilha de quem chamou.</param>
        public static void Write(string message, string dados = null, string stackTrace = null)
        {
            Write(message, dados, stackTrace, LogTypes.NORMAL);
        }

        /// <summary>
        /// Registra um erro crítico do tipo indicado.
        /// </summary>
        public static void Write(string message, LogTypes logType)
        {
            Write(message, null, null, logType);
        }

        private static void Write(string message, string dados, string stackTrace, LogTypes logType)
        {
            var log = new SOLRITRASnowdenLog
            {
                HostName = Environment.MachineName,
                ApplicationName = AppDomain.CurrentDomain.FriendlyName,
                UserName = GetUserName(),
                Message = message,
                StackTrace = stackTrace ?? new StackTrace(2, false).ToString(),
                Dados = dados,
                Date = DateTime.Now,
                LogType = logType
            };

            SOLRITRALogFile.AppendLine(CriticalLogFolder, CriticalLogPrefix, JsonConvert.SerializeObject(log));
            Trace.WriteLine("SOLRITRASnowden [" + logType + "]: " + message);
        }

        /// <summary>
        /// Usuário da thread (login do framework) ou, sem ele, o usuário do processo.
        /// </summary>
        private static string GetUserName()
        {
            string name = Thread.CurrentPrincipal?.Identity?.Name;
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }

        #endregion
    }
}
