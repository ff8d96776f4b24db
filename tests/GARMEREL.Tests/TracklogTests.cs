/*
 * Tests that tracklog entries reach the daily file in the test's own log folder, and that entries
 * are kept out of the file when the level is too low or the option is trace-only. The constructor
 * points the static LogPath at a new temporary folder, and Dispose clears it and deletes the
 * folder. ReadLog reads the file for today's date, so every assertion depends on the file-name
 * pattern used there.
 */
using System;
using System.IO;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.TargetLog;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Tracklog: a entrada chega ao arquivo da pasta de log; nível ou opção que não grava não escreve nada nele.
    /// </summary>
    [Collection("SOLRITRATracklog.LogPath")] // trocam a pasta de log do processo: não rodam em paralelo
    public class TracklogTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID folder per test instance, so the entries of one test never show up in
        /// another test's file.
        /// </summary>
        private readonly string _logPath = Path.Combine(Path.GetTempPath(), "tracklog-" + Guid.NewGuid().ToString("N"));

        public TracklogTests()
        {
            SOLRITRATracklog.LogPath = _logPath;
        }

        public void Dispose()
        {
            // LogPath is static and shared by the whole process, so it is cleared before the
            // folder is deleted.
            SOLRITRATracklog.LogPath = null;
            if (Directory.Exists(_logPath))
                Directory.Delete(_logPath, true);
        }

        private string ReadLog()
        {
            // The name is rebuilt from the current date on each read, as "Tracklog_" plus yyyyMMdd
            // plus ".log".
            string file = Path.Combine(_logPath, "Tracklog_" + DateTime.Now.ToString("yyyyMMdd") + ".log");
            // A missing file reads as empty, so DoesNotContain also passes when nothing was
            // written at all.
            return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
        }

        [Fact]
        public void Entrada_ChegaAoArquivoComAlvoEMensagem()
        {
            string id = Guid.NewGuid().ToString("N");

            // The "{id}" placeholder is filled from the argument, which is why the expected text
            // below holds the GUID in place of the placeholder.
            SOLRITRATracklog.Warning(LogOption.File, RmLib.Lib.Host, "Conexão {id} recusada", id);

            Assert.Contains("[Warning]", ReadLog());
            Assert.Contains("RmLib.Lib.Host - Conexão " + id + " recusada", ReadLog());
        }

        [Fact]
        public void NivelAbaixoDoMinimoOuSoTrace_NaoEscreveNoArquivo()
        {
            // Unique GUIDs as messages make DoesNotContain check only this test's entries.
            string debug = Guid.NewGuid().ToString("N");
            string trace = Guid.NewGuid().ToString("N");

            SOLRITRATracklog.Debug(LogOption.File, RmLib.Lib.Host, debug);
            SOLRITRATracklog.Warning(LogOption.TraceOutputOnly, RmLib.Lib.Host, trace);

            Assert.DoesNotContain(debug, ReadLog());
            Assert.DoesNotContain(trace, ReadLog());
        }
    }
}
