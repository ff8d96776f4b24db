using System;
using System.Linq;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Contém métodos para saber se uma string passada como parâmetro pela linha de comando existe
    /// </summary>
    public static class SOLRITRAParamUtils
    {
        #region Properties
        private static readonly string _performance = "/performance";
        private static readonly string _readSuspended = "/readsuspended";
        private static readonly string _sqlDbg = "/sqldbg";
        private static readonly string _forceHost = "/force";
        private static readonly string _automationTest = "/automationtest";
        private const string _chTest = "/chtest";
        private const string _chTestFromUpdate = "/chtestfromupdate";

        #endregion

        #region Public static methods


        /// <summary>
        /// Verifica se o parâmetro /force foi passado na linha de comando habilitando o modo de servidor
        /// </summary>
        /// <returns>Está em modo de servidor?</returns>
        public static bool ForceHost()
        {
            return !string.IsNullOrEmpty(GetParam(_forceHost));
        }

        /// <summary>
        /// Verifica se o parâmetro /sqldbg foi passado na linha de comando habilitando o modo de avaliação 
        /// de SQLs
        /// </summary>
        /// <returns>Está em modo de depuração?</returns>
        public static bool IsSqlDbg()
        {
            return !string.IsNullOrEmpty(GetParam(_sqlDbg));
        }

        ///<summary>
        /// Verifica se o parâmetro /performance foi passado na linha de comando habilitando o modo de teste de
        /// desempenho.
        ///</summary>
        ///<returns>Está em modo de teste de desempenho?</returns>
        public static bool IsPerformanceMode()
        {
            return !string.IsNullOrEmpty(GetParam(_performance));
        }

        ///<summary>
        /// Verifica se o parâmetro /readsuspended foi passado na linha de comando habilitando o modo de ler
        /// o banco de dados de forma suspensa -- nolock
        ///</summary>
        ///<returns>Está em modo de leitura suspensa?</returns>
        public static bool IsReadSuspended()
        {
            return !string.IsNullOrEmpty(GetParam(_readSuspended));
        }

        ///<summary>
        /// Verifica se o parametro /automationtest esta sendo usado
        ///</summary>
        ///<returns>Retorna se o parametro /automationtest esta sendo passado via commandline</returns>
        public static bool IsAutomationTest()
        {
            return !string.IsNullOrEmpty(GetParam(_automationTest));
        }


        ///<summary>
        /// Verifica se o parametro /chtest esta sendo usado
        ///</summary>
        ///<returns>Retorna se o parametro /chtest esta sendo passado via commandline</returns>
        public static bool IsCredentialHelperTest()
        {
            return !string.IsNullOrEmpty(GetParam(_chTest));
        }

        ///<summary>
        /// Verifica se o parametro /chtestfromupdate esta sendo usado
        ///</summary>
        ///<returns>Retorna se o parametro /chtestfromupdate esta sendo passado via commandline</returns>
        public static bool IsCredentialHelperFromUpdate()
        {
            return !string.IsNullOrEmpty(GetParam(_chTestFromUpdate));
        }

        private static string GetParam(string param)
        {
            return Environment.GetCommandLineArgs()
                .FirstOrDefault(x => x.StartsWith(param, StringComparison.CurrentCultureIgnoreCase));
        }
        #endregion
    }
}
