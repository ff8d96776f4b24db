using System;

namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Argumentos dos eventos do cliente de atualização.
    /// </summary>
    public class SOLRITRAUpdateClientEventArgs : EventArgs
    {
        #region Construtor

        public SOLRITRAUpdateClientEventArgs(string message)
        {
            Message = message;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Mensagem do evento.
        /// </summary>
        public string Message { get; private set; }

        #endregion
    }
}
