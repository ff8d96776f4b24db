using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Falha de login, com o código que a identifica. A mensagem é a do código
    /// (a mesma que o login devolve ao cliente).
    /// </summary>
    [Serializable]
    public class SOLRITRALoginException : Exception
    {
        #region Construtores

        public SOLRITRALoginException(SOLRITRALoginErrorCode error)
            : this(error, null)
        {
        }

        public SOLRITRALoginException(SOLRITRALoginErrorCode error, Exception innerException)
            : base(GetMessage(error), innerException)
        {
            Error = error;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Código do erro de login.
        /// </summary>
        public SOLRITRALoginErrorCode Error { get; private set; }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Mensagem do código, do recurso "SLibErrorLoginMessage_&lt;código&gt;" quando existe;
        /// senão, o nome do código. O login devolve ao cliente a mensagem de
        /// SOLRITRALogin.getLoginErrorMessage, que cobre todos os códigos.
        /// </summary>
        private static string GetMessage(SOLRITRALoginErrorCode error)
        {
            string message = null;
            try
            {
                message = Properties.Resources.ResourceManager.GetString("SLibErrorLoginMessage_" + error, Properties.Resources.Culture);
            }
            catch (System.Resources.MissingManifestResourceException)
            {
            }
            return String.IsNullOrEmpty(message) ? error.ToString() : message;
        }

        #endregion
    }
}
