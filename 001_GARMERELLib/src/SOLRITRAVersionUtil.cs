using System;
using System.Diagnostics;
using GARMEREL.Lib.Properties;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários para trabalhar com versão
    /// </summary>
    public static class SOLRITRAVersionUtil
    {
        /// <summary>
        /// Retorna a versão do GARMEREL.Lib
        /// </summary>
        /// <returns>string(12.1.2205.35)</returns>
        public static string GetLibVersion()
        {
            FileVersionInfo version = FileVersionInfo.GetVersionInfo(typeof(SOLRITRABroker).Assembly.Location);
            return version.FileVersion;
        }

        /// <summary>
        /// Método que verifica a versão da dll RMGerador.dll, caso esteja em uma versão antiga(gerada para uma instalação de debug), lança uma exception
        /// </summary>
        public static void CheckLogRMGeradorFileVersion()
        {
            string appDirectory = AppDomain.CurrentDomain.BaseDirectory;
            System.IO.DirectoryInfo directory = new System.IO.DirectoryInfo(appDirectory);
            System.IO.DirectoryInfo parentDir = directory.Parent;
            string endDirectory = parentDir.FullName;

            string path = string.Empty;

            if (System.IO.File.Exists(System.IO.Path.Combine(endDirectory, "RMGerador.dll")))
                path = System.IO.Path.Combine(endDirectory, "RMGerador.dll");
            else if (System.IO.File.Exists(System.IO.Path.Combine(appDirectory, "RMGerador.dll")))
                path = System.IO.Path.Combine(appDirectory, "RMGerador.dll");

            if (!string.IsNullOrEmpty(path))
            {
                FileVersionInfo version = FileVersionInfo.GetVersionInfo(path);
                if (version.FileVersion == "12.1.99.99")
                    SOLRITRAException.Throw(Resources.SLibUtilsRMGeradorDllVersionOutOfDate);
            }
        }
    }
}
