using System;
using System.Diagnostics;
using System.IO;
using GARMEREL.Lib.Update;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Lista de atualização da camada servidor: guarda tamanho e hash dos arquivos que o próprio servidor
    /// grava na pasta da aplicação (ex.: o _Broker.dat), para que o servidor de atualização os ofereça
    /// com o conteúdo novo.
    /// </summary>
    public static class SOLRITRAUpdateModule
    {
        #region Campos

        private static readonly object _lock = new object();
        private static readonly SOLRITRAUpdateFileList _fileList = new SOLRITRAUpdateFileList();

        #endregion

        #region Propriedades

        /// <summary>
        /// Pasta da aplicação, base dos caminhos relativos da lista.
        /// </summary>
        public static string ApplicationPath
        {
            get { return AppDomain.CurrentDomain.SetupInformation.ApplicationBase; }
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Atualiza na lista a entrada do arquivo (tamanho e hash lidos do disco). Um arquivo que não
        /// existe mais sai da lista.
        /// </summary>
        /// <param name="fileName">Caminho relativo à pasta da aplicação (ou absoluto dentro dela).</param>
        public static void UpdateFile(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException(nameof(fileName));

            string relative = ToRelativePath(fileName);
            lock (_lock)
            {
                if (!File.Exists(Path.Combine(ApplicationPath, relative)))
                {
                    _fileList.RemoveAll(f => string.Equals(f.FilePath, relative, StringComparison.OrdinalIgnoreCase));
                    return;
                }

                SOLRITRAUpdateFile file = SOLRITRAUpdateFile.FromDisk(ApplicationPath, relative);
                _fileList.AddOrReplace(file);
                Trace.WriteLine(string.Format("Arquivo de atualização {0} registrado ({1} bytes).", relative, file.Size));
            }
        }

        /// <summary>
        /// Cópia da lista atual.
        /// </summary>
        public static SOLRITRAUpdateFileList GetFileList()
        {
            lock (_lock)
            {
                var copy = new SOLRITRAUpdateFileList();
                copy.AddRange(_fileList);
                return copy;
            }
        }

        private static string ToRelativePath(string fileName)
        {
            if (!Path.IsPathRooted(fileName))
                return fileName;

            string basePath = Path.GetFullPath(ApplicationPath);
            string fullPath = Path.GetFullPath(fileName);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException(string.Format("O arquivo {0} não está na pasta da aplicação.", fileName), nameof(fileName));
            return fullPath.Substring(basePath.Length);
        }

        #endregion
    }
}
