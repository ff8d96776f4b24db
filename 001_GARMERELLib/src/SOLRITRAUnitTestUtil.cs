/*
 * Reports whether the process is running under a unit test. IsRunningUnitTest is true when any of
 * three checks passes: the thread principal is a CorporePrincipal with a marker domain, or one of
 * two properties finds a test runner. Each of those two properties first scans the lower-cased
 * process command line for runner executable names. Otherwise it looks for a test assembly among
 * the loaded assemblies and caches that result in a nullable static field. RunningUnitTest is a
 * separate settable flag that none of these checks read.
 */
using System;
using System.Linq;
using System.Threading;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Contém métodos uteis para mudanças na lib do VALRELIN para nao levar em conta alguns requisitos quando estiver em modo de teste da unidade.
    /// </summary>
    public static class SOLRITRAUnitTestUtil
    {
        internal static bool RunningUnitTest { get; set; }

        private static readonly string vsTestFrameworkAssembly = "Microsoft.VisualStudio.TestPlatform.TestFramework,";
        /// <summary>
        /// The match is a substring of each assembly's FullName, and only the first match result is
        /// cached.
        /// </summary>
        private static readonly string testAssemblyName = "Microsoft.VisualStudio.TestPlatform.ObjectModel";

        /// <summary>
        /// These are matched against the lower-cased command line, so they are written in lower
        /// case. The leading backslash requires a path separator before the executable name.
        /// </summary>
        private static string _msTest = "\\mstest.exe";
        private static string _qtagent32 = "\\qtagent32.exe";
        private static string _vstest = "\\vstest.executionengine.";
        private static string _vsConsoleTest = "vstest.console.exe";


        /// <summary>
        /// Null until first read, then fixed for the process, so assemblies loaded afterwards are
        /// not seen.
        /// </summary>
        private static bool? msTestRunning;
        private static bool? vsConsoleTestRunning;

        private static bool IsTestCommand()
        {
            var commandLine = System.Environment.CommandLine.ToLower();
            return commandLine.IndexOf(_msTest) != -1 || commandLine.IndexOf(_qtagent32) != -1 ||
                   commandLine.IndexOf(_vstest) != -1 || commandLine.IndexOf(_vsConsoleTest) != -1;
        }

        internal static bool IsMstestRunning
        {
            get
            {
                // The command-line scan runs on every access and is never cached.
                if (IsTestCommand())
                    return true;

                if (!msTestRunning.HasValue)
                    msTestRunning = HasAssemblyName(testAssemblyName);

                return msTestRunning.Value;
            }
        }

        /// <summary>
        /// The principal must be a CorporePrincipal whose NetDomain equals the marker string
        /// exactly.
        /// </summary>
        internal static bool IsTestPrincipal => Thread.CurrentPrincipal is CorporePrincipal && ((CorporePrincipal)Thread.CurrentPrincipal).NetDomain == "@#TESTES_UNITARIOS#@";

        internal static bool IsVsConsoleTestRunning
        {
            get
            {
                if (IsTestCommand())
                    return true;

                if (!vsConsoleTestRunning.HasValue)
                    vsConsoleTestRunning = HasAssemblyName(vsTestFrameworkAssembly);

                return vsConsoleTestRunning.Value;
            }
        }

        private static bool HasAssemblyName(string assemblyName)
        {
            // FullName has the form "Name, Version=…". The trailing comma in
            // vsTestFrameworkAssembly therefore only matches an assembly whose simple name is
            // exactly that text.
            bool hasAssemblyName = AppDomain.CurrentDomain.GetAssemblies().Any(asm => asm.FullName.Contains(assemblyName));
            return hasAssemblyName;
        }

        /// <summary>
        /// Propriedade para retornar se atualmente está rodando um teste unitário ou não
        /// </summary>
        public static bool IsRunningUnitTest => IsTestPrincipal || IsMstestRunning || IsVsConsoleTestRunning;
    }
}
