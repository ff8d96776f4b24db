/*
 * Runs SOLRITRAProcess subclasses the way the job server does, without a database, and checks the
 * final status, message, exception, progress and log. TestProcess skips InitServer and returns an
 * in-memory log and a progress object, so Execute drives only DoExecute. DoExecute opens, writes
 * and closes LOG, then throws or sets a warning if asked. The last test instead uses the
 * file-backed server log and reads it while it is still open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GARMEREL.Lib;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Execução de um processo (SOLRITRAProcess) como o servidor de jobs o executa: situação final, mensagem e log.
    /// Sem banco: o processo de teste não inicializa o servidor e grava o log em memória.
    /// </summary>
    public class JobsProcessTests
    {
        #region Apoio
        /// <summary>Log em memória.</summary>
        private class MemoryServerLog : IRMSServerLog
        {
            /// <summary>
            /// Contents stay after Close, so GetLog still returns them once the process has
            /// finished.
            /// </summary>
            public readonly Dictionary<string, StringBuilder> Logs = new Dictionary<string, StringBuilder>();
            private readonly HashSet<string> _open = new HashSet<string>();
            public string GetLogPath() { return string.Empty; }
            public void Open(string logName) { Open(logName, true); }
            public void Open(string logName, bool appendIfExists)
            {
                // Existing text is kept unless appendIfExists is false or the name is new.
                if (!appendIfExists || !Logs.ContainsKey(logName)) Logs[logName] = new StringBuilder();
                _open.Add(logName);
            }
            public void Close(string logName) { _open.Remove(logName); }
            public void Write(string logName, string text)
            {
                // Writing to a log that is not open throws, so DoExecute must Open before it
                // writes.
                if (!_open.Contains(logName)) throw new InvalidOperationException("Log fechado: " + logName);
                Logs[logName].AppendLine(text);
            }
            public void Write(string logId, string message, params object[] pars) { Write(logId, string.Format(message, pars)); }
            public string GetLog(string logName) { return Logs.ContainsKey(logName) ? Logs[logName].ToString() : string.Empty; }
            public string[] GetLogList() { return Logs.Keys.ToArray(); }
            /// <summary>
            /// "*" clears every log; any other name removes only that one.
            /// </summary>
            public void Delete(string logName) { if (logName == "*") Logs.Clear(); else Logs.Remove(logName); }
            public byte[] GetLogFile(string logName) { return Encoding.UTF8.GetBytes(GetLog(logName)); }
            public bool LogIsOpen(string logName) { return _open.Contains(logName); }
            public int Count { get { return Logs.Count; } }
        }

        /// <summary>Processo de teste: escreve no log e, se pedido, falha ou termina com aviso.</summary>
        private class TestProcess : SOLRITRAProcess
        {
            /// <summary>
            /// Returned by CreateServerLog on each run, so it is shared by every Execute call on
            /// the instance.
            /// </summary>
            public readonly MemoryServerLog Log = new MemoryServerLog();
            public string Fail;
            public bool Warn;

            protected override void InitServer() { }
            protected override IRMSServerLog CreateServerLog(SOLRITRAParamsProc parameters) { return Log; }
            protected override IRMSExecProgress CreateExecProgress(SOLRITRAParamsProc parameters)
            {
                return GARMEREL.Lib.Server.ServerLog.SOLRITRAExecProgress.CreateInstance(null, -1, -1, SOLRITRAProcessSupport.Any, false);
            }
            protected override void DoReadParams(out SOLRITRAParamsProc paramsProc, object ownerData) { paramsProc = new SOLRITRAParamsProc(); }
            protected override void DoExecute(SOLRITRAParamsProc Params)
            {
                ServerLog.Open("LOG");
                ServerLog.Write("LOG", "processando " + Params.ProcessName);
                // Two steps out of two give the Progress of 100 checked below.
                ExecProgress.MaxSteps = 2;
                ExecProgress.Steps = 2;
                // Closed before any throw or warning, so every run ends with the log closed.
                ServerLog.Close("LOG");
                if (Fail != null)
                    throw new InvalidOperationException(Fail);
                if (Warn)
                {
                    // Set at the end of DoExecute; Execute copies StatusMessage into the
                    // parameters, as the warning test shows.
                    Status = SOLRITRAProcessStatus.Warning;
                    StatusMessage = "registro ignorado";
                }
            }
        }
        #endregion

        [Fact]
        public void Processo_TerminaOkComLogEProgresso()
        {
            var proc = new TestProcess();
            SOLRITRAParamsProc p = new SOLRITRAParamsProc { ProcessName = "Teste" };

            proc.Execute(ref p);

            Assert.Equal(SOLRITRAProcessStatus.OK, proc.Status);
            Assert.Null(proc.Exception);
            Assert.Equal(100, proc.Progress);
            Assert.Contains("processando Teste", proc.GetLog(p, "LOG"));
            Assert.Equal(new[] { "LOG" }, proc.GetLogList(p));
        }

        [Fact]
        public void Processo_QueLancaExcecao_TerminaEmErroComAMensagem()
        {
            var proc = new TestProcess { Fail = "sem saldo" };
            SOLRITRAParamsProc p = new SOLRITRAParamsProc { ProcessName = "Teste" };

            // Execute records the exception and then rethrows the same instance, as the Same check
            // below shows.
            var ex = Assert.Throws<InvalidOperationException>(() => proc.Execute(ref p));

            Assert.Equal("sem saldo", ex.Message);
            Assert.Equal(SOLRITRAProcessStatus.Error, proc.Status);
            Assert.Same(ex, proc.Exception);
            Assert.Equal("sem saldo", proc.StatusMessage);
            // On error the message reaches both the process and the parameters.
            Assert.Equal("sem saldo", p.StatusMessage);
            Assert.Contains("sem saldo", proc.ExceptionSerialized);
        }

        [Fact]
        public void Processo_ComAviso_DevolveAMensagemNosParametros()
        {
            var proc = new TestProcess { Warn = true };
            SOLRITRAParamsProc p = new SOLRITRAParamsProc { ProcessName = "Teste" };

            proc.Execute(ref p);

            Assert.Equal(SOLRITRAProcessStatus.Warning, proc.Status);
            Assert.Equal("registro ignorado", p.StatusMessage);
        }

        [Fact]
        public void Processo_ReexecutadoLimpaASituacaoAnterior()
        {
            var proc = new TestProcess { Fail = "falhou" };
            SOLRITRAParamsProc p = new SOLRITRAParamsProc();
            Assert.Throws<InvalidOperationException>(() => proc.Execute(ref p));

            proc.Fail = null;
            SOLRITRAParamsProc p2 = new SOLRITRAParamsProc();
            // The same instance runs again after a failure; status, exception and message from the
            // failed run must be cleared.
            proc.Execute(ref p2);

            Assert.Equal(SOLRITRAProcessStatus.OK, proc.Status);
            Assert.Null(proc.Exception);
            Assert.Null(proc.StatusMessage);
        }

        [Fact]
        public void LogEmArquivo_LidoEnquantoOProcessoAindaEscreve()
        {
            // A fresh GUID as the second argument keeps runs apart.
            IRMSServerLog log = SOLRITRAServerLog.CreateSOLRITRAServerLog("ztprocesso", Guid.NewGuid().ToString("N"));
            log.Open("LOG");
            try
            {
                log.Write("LOG", "primeira etapa concluída");
                // Read while LOG is still open for writing; Close runs in finally even if the
                // check fails.
                Assert.Contains("primeira etapa concluída", log.GetLog("LOG"));
            }
            finally
            {
                log.Close("LOG");
            }
        }
    }
}
