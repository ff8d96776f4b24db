using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;


namespace GARMEREL.Lib
{
    public class SOLRITRAException
    {
        public delegate void ShowExceptionHandler(Exception e);
        static public ShowExceptionHandler Show;

        #region GetExceptionText( Exception e, bool detailed)
        /// <summary>
        /// Retorna o texto da exceção.
        /// </summary>
        /// <param name="e">Exceção de origem.</param>
        /// <param name="detailed">Indica se está exibindo as informações detalhadas.</param>
        /// <returns>Texto da exceção.</returns>
        public static string GetExceptionText(Exception e, bool detailed)
        {
            string sRes = GetExceptionText(e);

            if (detailed)
                sRes += "\r\n\r\n" + GetStackFrame(e);

            return sRes;
        }
        #endregion

        #region GetExceptionText( Exception e )
        /// <summary>
        /// Retorna o texto da exceção.
        /// </summary>
        /// <param name="e">Exceção de origem.</param>
        /// <returns>Texto da exceção.</returns>
        public static string GetExceptionText(Exception e)
        {
            string sRes = e.Message;
            string sInner = GetInnerMessages(e);
            if (!String.IsNullOrEmpty(sInner))
                sRes += Environment.NewLine + sInner;

            return sRes;
        }
        #endregion

        #region GetInnerMessages( Exception e )
        public static string GetInnerMessages(Exception e)
        {
            string strRes = string.Empty;

            for (Exception e1 = e.InnerException; e1 != null; e1 = e1.InnerException)
            {
                if (strRes == string.Empty)
                    strRes = e1.Message;
                else
                    strRes += "\r\n\r\n" + e1.Message;
            }

            return strRes;
        }
        #endregion

        #region GetStackFrame
        /// <summary>
        /// Retorna o StackTrace da exceção.
        /// </summary>
        /// <param name="e">Exceção de origem</param>
        /// <returns></returns>
        public static string GetStackFrame(Exception e)
        {
            string sRes = null;
            StackTrace st = new StackTrace(e, true);
            if (st.FrameCount > 0)
            {
                StackFrame sf = st.GetFrame(0);
                if (string.Compare(sf.GetMethod().DeclaringType.Name, "SOLRITRAException", true) == 0 && string.Compare(sf.GetMethod().Name, "Throw", true) == 0)
                    // Retornar o segundo frame
                    sf = st.GetFrame(1);

                var exceptionModelo = "Módulo: {0}\r\nMétodo: {1}.{2}()\r\nArquivo: {3}\r\nLinha {4}, Coluna {5}";

                if (e is DirectoryNotFoundException)
                    exceptionModelo = "\r\nMódulo: {0}\r\nMétodo: {1}.{2}()\r\nArquivo: {3}\r\nLinha {4}, Coluna {5}";



                sRes = string.Format(exceptionModelo,
                    sf.GetMethod().DeclaringType.Module,
                    sf.GetMethod().DeclaringType.FullName, sf.GetMethod().Name,
                    sf.GetFileName(), sf.GetFileLineNumber(), sf.GetFileColumnNumber());

            }
            if (string.IsNullOrEmpty(sRes))
            {
                sRes = "\r\nMódulo: #\r\nMétodo: #\r\nArquivo: #\r\nLinha #, Coluna #";
            }

            return sRes;
        }
        #endregion

        #region Throw
        /// <summary>
        /// Gera a exceção com as informações passadas. 
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message"></param>
        public static void Throw(string message)
        {
            Throw(message, (Exception)null);
        }

        public static void Throw(string message, Exception innerException)
        {
            Trace.WriteLine(message);
            throw new SOLRITRAApplicationException(message, innerException, SOLRITRAExceptionLevel.High);
        }

        /// <summary>
        /// Gera a exceção com as informações passadas. 
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message"></param>
        public static void Throw(string message, bool snowden)
        {
            Throw(message, snowden, (Exception)null);
        }

        public static void Throw(string message, bool snowden, Exception innerException)
        {
            Trace.WriteLine(message);
            throw new SOLRITRAApplicationException(message, innerException, SOLRITRAExceptionLevel.High, snowden);
        }

        /// <summary>
        /// Gera a exceção com as informações passadas.
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message">Menssagem da Exceção</param>
        /// <param name="errorCode">ErrorCode da Exceção</param>
        public static void Throw(string message, string errorCode)
        {
            Throw(message, errorCode, (Exception)null);
        }

        public static void Throw(string message, string errorCode, Exception innerException)
        {
            Trace.WriteLine(message);
            throw new SOLRITRAApplicationException(message, innerException, errorCode);
        }

        /// <summary>
        /// Gera a exceção com as informações passadas.
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message">Menssagem da Exceção</param>
        /// <param name="errorCode">ErrorCode da Exceção</param>
        public static void Throw(string message, string errorCode, bool snowden)
        {
            Throw(message, errorCode, snowden, (Exception)null);
        }

        public static void Throw(string message, string errorCode, bool snowden, Exception innerException)
        {
            Trace.WriteLine(message);
            throw new SOLRITRAApplicationException(message, innerException, errorCode, snowden);
        }

        /// <summary>
        /// Gera a exceção com as informações passadas. 
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message"></param>
        /// <param name="System"></param>
        /// <param name="Solution"></param>
        public static void Throw(string message, string System, string Solution)
        {
            Throw(message, System, Solution, (Exception)null);
        }

        public static void Throw(string message, string System, string Solution, Exception innerException)
        {
            SOLRITRAApplicationException rmex = new SOLRITRAApplicationException(message, innerException, System);
            rmex.Solution = Solution;
            throw rmex;
        }

        /// <summary>
        /// Gera a exceção com as informações passadas. 
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message"></param>
        /// <param name="System"></param>
        /// <param name="Solution"></param>
        public static void Throw(string message, string System, string Solution, bool snowden)
        {
            Throw(message, System, Solution, snowden, (Exception)null);
        }

        public static void Throw(string message, string System, string Solution, bool snowden, Exception innerException)
        {
            SOLRITRAApplicationException rmex = new SOLRITRAApplicationException(message, innerException, System, snowden);
            rmex.Solution = Solution;
            throw rmex;
        }

        /// <summary>
        /// Gera a exceção com as informações passadas.
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message"></param>
        /// <param name="System"></param>
        /// <param name="Solution"></param>
        /// <param name="errorCode"></param>
        public static void Throw(string message, string System, string Solution, string errorCode)
        {
            Throw(message, System, Solution, errorCode, (Exception)null);
        }

        public static void Throw(string message, string System, string Solution, string errorCode, Exception innerException)
        {
            throw new SOLRITRAApplicationException(message, innerException, System, Solution, (object)null, errorCode);
        }

        /// <summary>
        /// Gera a exceção com as informações passadas.
        /// <para>Dispara o evento de log. </para>
        /// </summary>
        /// <param name="message"></param>
        /// <param name="System"></param>
        /// <param name="Solution"></param>
        /// <param name="errorCode"></param>
        public static void Throw(string message, string System, string Solution, string errorCode, bool snowden)
        {
            Throw(message, System, Solution, errorCode, snowden, (Exception)null);
        }

        public static void Throw(string message, string System, string Solution, string errorCode, bool snowden, Exception innerException)
        {
            throw new SOLRITRAApplicationException(message, innerException, System, Solution, (object)null, errorCode, snowden);
        }
        #endregion

        #region GetInnerExceptions
        internal static Hashtable GetInnerExceptions(Exception e)
        {
            Hashtable exceptions = new Hashtable();
            string stackServer = string.Empty;
            for (Exception e1 = e; e1 != null; e1 = e1.InnerException)
            {
                var msg = GetStackFrame(e1);
                if (msg != null && !exceptions.Contains(msg))
                {
                    StackTrace st = new StackTrace(e1);
                    exceptions.Add(msg, st != null && st.FrameCount > 0 ? SOLRITRABroker.StackTraceToString(st) : e1.StackTrace);
                }
                if (e1.Data["StackTraceServer"] != null)
                    stackServer += String.Format("{0}{1}", Environment.NewLine, e1.Data["StackTraceServer"]);
            }
            if (!String.IsNullOrEmpty(stackServer))
                exceptions.Add("Server Stack Trace RM", stackServer);
            return exceptions;
        }
        #endregion

        #region GetInnerStackTrace
        /// <summary>
        /// Retorna os StackTraces da exceção e de suas exceções internas.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        internal static string GetInnerStackTrace(Exception ex)
        {
            string lTrackInternal = string.Empty;
            Hashtable lItExp = SOLRITRAException.GetInnerExceptions(ex);
            foreach (DictionaryEntry de in lItExp)
            {
                lTrackInternal += (de.Value == null ? "" : de.Value.ToString())
                    + Environment.NewLine;
            }
            return lTrackInternal;
        }
        #endregion

        
        #region ErrorCode
        public static string GetErrorCode(Exception e, string errorCode)
        {
            if (e != null && string.IsNullOrEmpty(errorCode))
            {
                errorCode = GetMd5Hash(GetStackFrame(e));
            }
            return errorCode;
        }
        private static string GetMd5Hash(string input)
        {
            // Create a new instance of the MD5 object.
            MD5 md5Hasher = MD5.Create();

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
        #endregion
    }
}
