using System;
using System.Text;
using System.Windows.Forms;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários para apoiar uso de exceptions
    /// </summary>
    public static class SOLRITRAExceptionUtils
    {
        /// <summary>
        /// Copia os dados da Data da exceção de origem para a exceção de destino, sem sobrescrever chaves já existentes
        /// </summary>
        /// <param name="source">A exceção original, da qual se deseja copiar uma exceção</param>
        /// <param name="target">A exceção que receberá as informações da exceção original</param>
        public static void CopyExceptionData(Exception source, Exception target)
        {
            if (source.Data != null)
            {
                foreach (object key in source.Data.Keys)
                {
                    if (!target.Data.Contains(key))
                        target.Data.Add(key, source.Data[key]);
                }
            }
        }

        /// <summary>
        /// Método para recuperar todas as mensagens das Exceptions das camadas (InnerExceptions).
        /// </summary>
        /// <param name="ex">Exception que será realizada a iteração</param>
        /// <returns>Todas as mensagens da Exception e das InnerException</returns>
        public static string GetAllInnerExceptionMessages(this Exception ex)
        {
            if (ex == null)
                return string.Empty;

            var exMessage = ex.Message;

            if (string.IsNullOrWhiteSpace(exMessage))
                return string.Empty;

            StringBuilder result = new StringBuilder();
            result.AppendLine(exMessage);

            var exInnerMessage = GetAllInnerExceptionMessages(ex.InnerException);

            if (string.IsNullOrWhiteSpace(exInnerMessage))
                return exMessage;
            else if (exMessage.Trim().Contains(exInnerMessage))
                return exMessage;

            result.Append(exInnerMessage + " ");
            return result.ToString();
        }
    }
}
