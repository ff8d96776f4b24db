/*
 * Writes license-interaction trace lines to a timestamped text file. The file is opened lazily by
 * the first WriteTrace call, and only when the TRACELS setting is on; the setting defaults to
 * true. The TraceSource is static, so every instance in the process writes to the same file.
 */
using GARMEREL.Lib.ConfigOptions;
using System;
using System.Diagnostics;
using System.IO;
using System.ServiceModel;

namespace GARMEREL.Lib.LicenceServer.Logger
{
    public class LicenseInteractionLogger
    {
        private static TraceSource lsTrace;

        private void StartTrace()
        {
            // While tracing is off, lsTrace stays null, so the setting is read again on every call
            // and WriteTrace writes nothing.
            if (lsTrace == null)
            {
                bool trace = Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.TRACELS, true);
                
                if (trace)
                {
                    lsTrace = new TraceSource("LSTrace");
                    lsTrace.Switch.Level = SourceLevels.All;
                    Trace.AutoFlush = true;

                    // The Ticks suffix gives each process start its own file name.
                    string traceFileName = @"SOLRITRABroker-LSCloud-" + DateTime.Now.Ticks.ToString() + ".txt";
                    string traceFilePath = SOLRITRABroker.GetLogPath(AppDomain.CurrentDomain.SetupInformation.ApplicationBase);
                    Directory.CreateDirectory(traceFilePath);

                    string traceFile = traceFilePath + "\\" + traceFileName;
                    TextWriterTraceListener listener = new(traceFile, "LSListener")
                    {
                        Filter = new SourceFilter("LSTrace")
                    };
                    lsTrace.Listeners.Add(listener);
                }
            }
        }

        public void WriteTrace(string methodName, string scope, string dados, int mainThreadId = 0, int threadId = 0, string result = null)
        {
            StartTrace();
            result ??= string.Empty;
            // Each column is padded with dots: method name to 22, scope to 11, result to 5, so a
            // result of "OK" becomes "OK...". Thread ids are right-aligned in 10 characters, and a
            // null result prints as five dots.
            lsTrace?.TraceEvent(TraceEventType.Information, 16, $"[{DateTime.Now:dd/MM/yyyy hh:mm:ss.ffff}][{methodName.PadRight(22, '.')}][{scope.PadRight(11, '.')}][{result.PadRight(5, '.')}]" + $"[{mainThreadId,10}]" + $"[{threadId,10}]" + "[" + dados + "]");
        }
    }
}
