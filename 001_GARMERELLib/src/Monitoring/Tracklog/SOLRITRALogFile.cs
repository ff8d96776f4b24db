using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security;
using System.Text;

namespace GARMEREL.Lib.Monitoring.Tracklog
{
    /// <summary>
    /// Grava linhas nos arquivos diários da pasta de log do host (<see cref="SOLRITRATracklog.LogPath"/>):
    /// "[subpasta/]prefixo_aaaaMMdd.log", em UTF-8, uma entrada por linha.
    /// </summary>
    internal static class SOLRITRALogFile
    {
        #region Campos Privados

        private static readonly object _lock = new object();
        private static readonly Encoding _encoding = new UTF8Encoding(false);

        #endregion

        #region Métodos

        /// <summary>
        /// Caminho do arquivo do dia para o prefixo, dentro da subpasta (opcional) da pasta de log.
        /// </summary>
        internal static string GetFileName(string subFolder, string prefix)
        {
            string folder = string.IsNullOrEmpty(subFolder) ? SOLRITRATracklog.LogPath : Path.Combine(SOLRITRATracklog.LogPath, subFolder);
            return Path.Combine(folder, prefix + "_" + DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + ".log");
        }

        /// <summary>
        /// Acrescenta a linha ao arquivo do dia. Uma falha de gravação não interrompe quem loga: vai para o trace.
        /// </summary>
        internal static void AppendLine(string subFolder, string prefix, string line)
        {
            string fileName = GetFileName(subFolder, prefix);
            try
            {
                lock (_lock)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    // FileShare.ReadWrite: outros processos do host (e leitores) podem usar o mesmo arquivo.
                    using (var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    using (var writer = new StreamWriter(stream, _encoding))
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is SecurityException || ex is NotSupportedException)
            {
                Trace.WriteLine("Tracklog: não foi possível gravar em '" + fileName + "': " + ex.Message);
            }
        }

        #endregion
    }
}
