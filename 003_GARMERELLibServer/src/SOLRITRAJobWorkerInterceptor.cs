/*
 * Wraps each proxied call made through Castle DynamicProxy, rethrows any exception it raises and
 * logs the call whether it succeeds or fails. Intercept records the start time and error details,
 * then BuildLog always runs from the finally block. BuildLog turns the method name, arguments,
 * result, timing and errors into a server log item, clears the arguments and result of
 * CreateCorpore calls on the login server, and writes the item as one JSON line to the "_TRACE_"
 * log. The argument and result formatting methods are virtual so that subclasses can change what
 * gets logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Text;
using Castle.DynamicProxy;
using Newtonsoft.Json;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    public class SOLRITRAJobWorkerInterceptor : IInterceptor
    {
        protected IRMSServerLog ServerLog 
        { 
            get; 
            set; 
        }

        /// <summary>
        /// Incremented once for each logged call on this interceptor instance, so each log item
        /// gets a sequence number.
        /// </summary>
        protected long Contador { get; set; }

        /// <summary>
        /// All items go to this single log, which is opened the first time it is missing from the
        /// server log's list.
        /// </summary>
        private static string _logname = "_TRACE_";

        public SOLRITRAJobWorkerInterceptor(IRMSServerLog log)
        {
            ServerLog = log;
        }

        public virtual void Intercept(IInvocation invocation)
        {
            bool interceptError = false;
            string errorMessage = string.Empty;
            string errorFull = string.Empty;
            DateTime start = DateTime.Now;

            try
            {
                // The start time is taken before Proceed, so Elapsed includes the time spent in
                // the target method.
                invocation.Proceed();
            }
            catch (NotImplementedException exp)
            {
                // Marks that the interceptor itself raised the error. errorFull stays empty, so
                // HasErrors becomes true only through this flag.
                interceptError = true;

                string fullStack = exp.StackTrace;
                System.Diagnostics.Trace.WriteLine(
                    "Interceptor: " + invocation.Method.Name + " throwed  exception " + fullStack);

                // For example, Save on a target type Foo gives "Method Save not implemented by
                // Foo". The proxy's type is used only when there is no target type.
                errorMessage = "Method " + invocation.Method.Name + " not implemented";

                if (invocation.TargetType != null)
                {
                    errorMessage += " by " + invocation.TargetType.Name;
                }
                else
                {
                    if (invocation.Proxy != null)
                    {
                        errorMessage += " by " + invocation.Proxy.GetType().Name;
                    }
                }

                // Rethrows as a new exception with the clearer message and keeps the original as
                // its InnerException.
                throw new NotImplementedException(errorMessage, exp);

            }
            catch (Exception exp)
            {
                // Other exceptions keep their full text for ErrorDetails. The bare throw rethrows
                // the same exception with its stack trace unchanged.
                interceptError = false;
                errorFull = exp.ToString();
                errorMessage = exp.Message;
                string fullStack = exp.StackTrace;
                System.Diagnostics.Trace.WriteLine(
                    "Interceptor: " + invocation.Method.Name + " throwed  exception " + fullStack);
                throw;
            }
            finally
            {
                // Runs on success and on both failure paths, so every call through the proxy is
                // logged.
                BuildLog(invocation, start, interceptError, errorFull, errorMessage);
            }
        }

        /// <summary>
        /// ServerLog must not be null, because GetLogList is called on it directly.
        /// </summary>
        protected virtual void BuildLog(IInvocation invocation, DateTime start, bool interceptError, string errorFull, string errorMessage)
        {
            var name = invocation.Method.Name;
            var data = SOLRITRAServerLogItem.Factory(true);
            data.Sequencial = ++Contador;
            data.Elapsed = DateTime.Now - start;
            data.InterceptError = interceptError;
            // The call counts as failed when it threw any exception. A NotImplementedException is
            // caught through the interceptError flag, because errorFull stays empty for it.
            data.HasErrors = !string.IsNullOrEmpty(errorFull) || interceptError;
            data.OperationDetails = GetParameters(invocation);
            data.ServerOperation = name;

            if (invocation.TargetType != null)
            {
                data.ServerName = (invocation.TargetType.Name ?? "");
                data.TargetType = (invocation.TargetType.FullName);
            }

            data.ResultData = GetResultValue(invocation);
            data.ErrorDetails = errorFull;

            if (!string.IsNullOrEmpty(errorMessage))
                data.ErrorMessage = errorMessage;


            //Remove as senhas
            if (data.ServerName == "SOLRITRALoginServer"
                && !string.IsNullOrEmpty(data.ServerOperation)
                && data.ServerOperation.StartsWith("CreateCorpore"))
            {
                // Clearing the arguments and result means NullValueHandling.Ignore drops both from
                // the JSON, so credentials passed to the CreateCorpore login calls are not
                // written.
                data.OperationDetails = null;
                data.ResultData = null;
            }

            if (invocation.InvocationTarget is IRMSDataServer)
            {
                IRMSDataServer ds = (IRMSDataServer)invocation.InvocationTarget;
                // Environment is recorded only on the server side and only when the data server
                // has a context.
                if (SOLRITRABroker.InServerSide() && ds.Context != null)
                    data.EnvironmentRM = ds.Context.Environment;
            }

            if (!ServerLog.GetLogList().Any(x => string.Compare(x, _logname) == 0))
                ServerLog.Open(_logname);

            ServerLog?.Write(_logname, JsonConvert.SerializeObject(data, Settings));
        }


        /// <summary>
        /// A null return value, which includes void methods, stays null and is left out of the
        /// JSON.
        /// </summary>
        protected virtual string GetResultValue(IInvocation invocation)
        {
            if (invocation.ReturnValue == null)
                return null;

            return SOLRITRAServerLogItemHelper.GetResult(invocation.ReturnValue);
        }

        /// <summary>
        /// Writes each formatted argument on its own line. A null builder is skipped.
        /// </summary>
        protected virtual void AppendParameters(IInvocation invocation, StringBuilder builder)
        {
            builder?.AppendLine(String.Join(Environment.NewLine, GetParameters(invocation)));
        }

        /// <summary>
        /// A null invocation gives an empty array, and a null formatted argument is stored as an
        /// empty string.
        /// </summary>
        protected virtual string[] GetParameters(IInvocation invocation)
        {
            List<string> parameters = new List<string>();

            if (invocation != null)
            {
                foreach (var arg in invocation.Arguments)
                {
                    parameters.Add(GetParameter(arg) ?? "");
                }
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Wraps each element in brackets and joins them with commas. For example, an int array
        /// holding 1 and 2 gives "[1],[2]".
        /// </summary>
        protected static string GetArray(System.Collections.IEnumerable array)
        {
            return string.Join(",", array.Cast<object>().Select(x => $"[{x}]"));
        }
        protected virtual string GetParameter(object parameter)
        {
            if (parameter == null)
                return string.Empty;

            // The string check comes first, so a string is logged as it is and never treated as an
            // enumerable.
            if (parameter is string)
                return (string)parameter;

            if (parameter is Array)
            {
                return GetArray((Array)parameter);
            }

            if (parameter is System.Data.DataRow)
            {
                // A row holding 5 and "x" gives "DataRow[[5],[x]]".
                return ($"DataRow[" + GetArray(((System.Data.DataRow)parameter).ItemArray) + "]");
            }

            return parameter?.ToString();
        }

        /// <summary>
        /// This single static instance is shared by every interceptor. It writes compact JSON and
        /// leaves out null members.
        /// </summary>
        internal static JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Formatting = Newtonsoft.Json.Formatting.None,
            NullValueHandling = NullValueHandling.Ignore
        };
    }
}
