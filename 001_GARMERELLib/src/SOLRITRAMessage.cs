using System;
using System.Diagnostics;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Mensagens ao usuário. No servidor não há tela: a mensagem vai para o Trace; uma aplicação com
    /// interface troca o destino por <see cref="Handler"/>.
    /// </summary>
    public static class SOLRITRAMessage
    {
        #region Propriedades

        /// <summary>
        /// Destino das mensagens (nível e texto). Nulo: Trace.
        /// </summary>
        public static Action<TraceLevel, string> Handler { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Mostra um aviso.
        /// </summary>
        public static void ShowWarning(string message)
        {
            Show(TraceLevel.Warning, message);
        }

        /// <summary>
        /// Mostra um erro.
        /// </summary>
        public static void ShowError(string message)
        {
            Show(TraceLevel.Error, message);
        }

        private static void Show(TraceLevel level, string message)
        {
            Action<TraceLevel, string> handler = Handler;
            if (handler != null)
            {
                handler(level, message);
                return;
            }

            if (level == TraceLevel.Error)
                Trace.TraceError(message);
            else
                Trace.TraceWarning(message);
        }

        #endregion
    }
}
