/*
 * Wraps objects in Castle DynamicProxy proxies whose interceptors log each call.
 * SOLRITRABasicServerInterceptor runs the real call and times it, turning exceptions into error
 * fields. In a finally block it builds a SOLRITRAServerLogItem and hands it to
 * SOLRITRAServerLogItemHelper.PushLog. SOLRITRAInterceptorFactory creates proxies through one
 * shared ProxyGenerator, which callers take in turn under a lock with a 15-second wait; it picks a
 * class or interface proxy from the requested type. SOLRITRAInterceptorTypedFactory narrows those
 * entry points to a single interceptor and passes it on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection.Emit;
using System.Text;
using System.Threading;
using Castle.DynamicProxy;

namespace GARMEREL.Lib
{
    public class SOLRITRABasicServerInterceptor : IInterceptor
    {
        /// <summary>
        /// builds a log entry from the intercepted method invocation
        /// </summary>
        public virtual void Intercept(IInvocation invocation)
        {
            // If DoLogInvocation declines, the call runs without timing and without a log entry.
            bool doIntercept = DoLogInvocation(invocation);
            bool interceptError = false;
            string errorMessage = string.Empty;
            string fullError = string.Empty;
            if (!doIntercept)
            {
                invocation.Proceed();
                return;
            }

            // Local clock time taken before the call; BuildLog subtracts it from DateTime.Now to
            // get Elapsed.
            DateTime startDT = DateTime.Now;
            try
            {
                invocation.Proceed();
            }
            catch (NotImplementedException ex)
            {
                // A NotImplementedException is replaced by a new one whose message names the
                // method and the target or proxy type, e.g. "Method Save not implemented by
                // CustomerServer", with the original kept as inner exception. interceptError marks
                // this case, so HasErrors is set even though fullError stays empty.
                interceptError = true;
                var trace = ex.StackTrace;
                Trace.WriteLine(@"Interceptor: " + invocation.Method.Name + " throwed  exception " + trace);
                errorMessage = @"Method " + invocation.Method.Name + " not implemented";
                if (invocation.TargetType != null) errorMessage += @" by " + invocation.TargetType.Name;
                else if (invocation.Proxy != null) errorMessage += @" by " + invocation.Proxy.GetType().Name;
                throw new NotImplementedException(errorMessage, ex);
            }
            catch (Exception ex)
            {
                // Other exceptions keep their full text for the log and are rethrown with throw,
                // which keeps the original stack trace.
                interceptError = false;
                fullError = ex.ToString();
                errorMessage = ex.Message;
                var trace = ex.StackTrace;
                Trace.WriteLine(@"Interceptor: " + invocation.Method.Name + " throwed  exception " + trace);
                throw;
            }
            finally
            {
                // Runs on success and on both failure paths, so a log entry is built before any
                // exception reaches the caller.
                BuildLog(invocation, startDT, interceptError, fullError, errorMessage);
            }
        }

        protected virtual void BuildLog(IInvocation invocation, DateTime start, bool interceptError, string errorFull, string errorMessage)
        {
            string operation = invocation.Method.Name;
            //# não gerar log de acesso do server tracelog
            if (operation.Trim().StartsWith("get_")) return;
            if (operation.Trim().StartsWith("set_")) return;

            if (string.Compare(operation, "Dispose", false) == 0) return;

            //Atualiza o ServerLogitem

            SOLRITRAServerLogItem logItem = SOLRITRAServerLogItem.Factory(true);
            logItem.Elapsed = DateTime.Now - start;
            logItem.InterceptError = interceptError;
            // The non-short-circuit | evaluates both sides; either one being true sets HasErrors.
            logItem.HasErrors = (string.IsNullOrEmpty(errorFull)==false) | interceptError;
            logItem.OperationDetails = GetParameters(invocation);
            logItem.ServerOperation = operation;
            // Without a target type, ServerName and TargetType keep the log item's defaults.
            if (invocation.TargetType != null)
            {
                logItem.ServerName = invocation.TargetType.Name ?? "";
                logItem.TargetType = invocation.TargetType.FullName;
            }
            logItem.ResultData = GetResultValue(invocation);
            logItem.ErrorDetails = errorFull;
            if (!string.IsNullOrEmpty(errorMessage)) logItem.ErrorMessage = errorMessage;

            //# não gerar log de acesso do server SOLRITRALoginServer.CreateCorpore
            if (logItem.ServerName == "SOLRITRALoginServer" && !string.IsNullOrEmpty(logItem.ServerOperation) && logItem.ServerOperation.StartsWith("CreateCorpore"))
            {
                logItem.OperationDetails = null; //senha blindada..
                logItem.ResultData = null; //Senha blindada...
            }


            if (invocation.InvocationTarget is IRMSDataServer)
            {
                IRMSDataServer target = (IRMSDataServer)invocation.InvocationTarget;
                // The environment is recorded only on the server side and only when the data
                // server has a context.
                if ((SOLRITRABroker.InServerSide()) && target.Context != null) logItem.EnvironmentRM = target.Context.Environment;
            }
            SOLRITRAServerLogItemHelper.PushLog(logItem);
        }

        protected virtual string GetResultValue(IInvocation invocation)
        {
            // Void methods and null results both give null here rather than a formatted value.
            if (invocation.ReturnValue == null) return null;
            return SOLRITRAServerLogItemHelper.GetResult(invocation.ReturnValue);
        }

        protected virtual void AppendParameters(IInvocation invocation, StringBuilder builder)
        {
            // Appends the arguments one per line; a null builder makes this a no-op.
            builder?.AppendLine(string.Join(Environment.NewLine, GetParameters(invocation)));
        }

        protected virtual string[] GetParameters(IInvocation invocation)
        {
            List<string> paramsTmp = new List<string>();
            if (invocation!=null)
            {
                // One string per argument, in argument order, with null mapped to an empty string,
                // so the array length equals the argument count.
                foreach (object param in invocation.Arguments)
                {
                    paramsTmp.Add(GetParameter(param) ?? "");
                }
            }
            return paramsTmp.ToArray();
        }

        protected static string GetArray(IEnumerable array)
        {
            // Each element is wrapped in brackets and the results are comma-joined, so new[] {1,
            // 2} gives "[1],[2]"; a nested array shows only its ToString.
            return string.Join(",", array.Cast<object>().Select(x => $"[{x}]"));
        }

        protected virtual string GetParameter(object parameter)
        {
            if (parameter == null) return string.Empty;
            if (parameter is string) return (string) parameter;
            if (parameter is Array)
            {
                return GetArray((Array) parameter);
            }
            // A DataRow is rendered from its values, so a row holding 5 and "x" gives
            // DataRow[[5],[x]]; strings come back as they are, without brackets.
            if (parameter is DataRow)
            {
                return $"DataRow[{GetArray(((DataRow) parameter).ItemArray)}]";
            }

            return parameter?.ToString();
        }
        protected static bool DoLogInvocation(IInvocation invocation)
        {
            // Returns true for every invocation, so Intercept takes the timed and logged path.
            return true;
        }
    }
    public static class SOLRITRAInterceptorFactory
    {
        /// <summary>
        /// _lock guards _generator and _opts, which every proxy created through this class shares.
        /// </summary>
        private static object _lock = new object();

        private static ProxyGenerator _generator = new ProxyGenerator();

        private static string _timeOutMessage = "Timeout acessing proxy generator!";
        /// <summary>
        /// Milliseconds CreateSmartProxy waits for the lock before giving up with _timeOutMessage.
        /// </summary>
        private static int _timeOutInterval = 15000;

        private static ProxyGenerationOptions _opts = new ProxyGenerationOptions();

        /// <summary>
        /// CreateSmartProxy creates a proxy in such a way that if parameters are used, it creates a ClassProxy with Constructor parameters,
        /// and if it is an ClassProxy, it creates a normal interface
        /// </summary>
        /// <param name="type"></param>
        /// <param name="target"></param>
        /// <param name="constructorArguments"></param>
        /// <param name="interceptors"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public static object CreateSmartProxy(Type type, object target, object[] constructorArguments, params IInterceptor[] interceptors)
        {
            // A null target gives null before the lock is taken.
            if (target == null) return null;

            if (Monitor.TryEnter(_lock, _timeOutInterval))
            {
                try
                {
                    // Constructor arguments matter only for class types. With an interface they
                    // are ignored and an interface proxy is made, so IFoo with arguments {1} still
                    // gives an interface proxy.
                    if (constructorArguments != null && constructorArguments.Length > 0 && !type.IsInterface)
                    {
                        return _generator.CreateClassProxyWithTarget(type, target, _opts, constructorArguments, interceptors);
                    }
                    else
                    {
                        if (!type.IsInterface)
                            return _generator.CreateClassProxyWithTarget(type, target, _opts, interceptors);
                        else
                            return _generator.CreateInterfaceProxyWithTarget(type, target, _opts, interceptors);
                    }
                }
                catch (Exception ex)
                {
                    // Generator errors are wrapped with the target's runtime type and the
                    // requested type in the message; the finally block still releases the lock.
                    throw new InvalidOperationException(string.Format("Error creating proxy of [{0}/{1}]: {2}", target.GetType().FullName, type, ex.Message), ex);
                }
                finally
                {
                    Monitor.Exit(_lock);
                }
            }

            // Reached only when the lock was not obtained within _timeOutInterval.
            throw new ApplicationException(_timeOutMessage);
        }

        public static object CreateSmartProxy(Type type, object target, params IInterceptor[] interceptor)
        {
            return CreateSmartProxy(type, target, null, interceptor);
        }

        public static T CreateIRMSServerProxy<T>(T target, params IInterceptor[] interceptor) where T :IRMSServer
        {
            // The proxy is built for typeof(T), the type the caller names, not for the target's
            // runtime type.
            return (T)CreateSmartProxy(typeof(T), target, interceptor);
        }

        public static T CreateIRMSModuleProxy<T>(T target, params IInterceptor[] interceptor) where T : IRMSModule
        {
            return (T)CreateSmartProxy(typeof(T), target, interceptor);
        }

        public static T CreateClassProxy<T>(T target, params IInterceptor[] interceptor) where T : class
        {
            return (T)CreateSmartProxy(typeof(T), target, interceptor);
        }

        public static T CreateClassProxy<T>(T target, object[] constructorArguments, params IInterceptor[] interceptor) where T : class
        {
            return (T)CreateSmartProxy(typeof(T), target, constructorArguments, interceptor);
        }

        public static T CreateInterfaceProxy<T>(T target, params IInterceptor[] interceptor) where T : class
        {
            return (T)CreateSmartProxy(typeof(T), target, interceptor);
        }

        public static bool TargetIsProxy(object target)
        {
            // Treats an object as a proxy when its type's namespace starts with Castle.Proxies or
            // when ProxyUtil.IsProxy says so.
            return target.GetType().Namespace.StartsWith("Castle.Proxies") || ProxyUtil.IsProxy(target);
        }
    }

    public static class SOLRITRAInterceptorTypedFactory
    {
        /// <summary>
        /// Each method here wraps its single interceptor in a one-element array and forwards to the
        /// matching SOLRITRAInterceptorFactory method.
        /// </summary>
        public static object CreateSmartProxy(Type type, object target, IInterceptor interceptor)
        {
            return SOLRITRAInterceptorFactory.CreateSmartProxy(type, target, new[] { interceptor });
        }
        public static T CreateClassProxy<T>(T target, object[] @params, SOLRITRABasicServerInterceptor interceptor) where T :class
        {
            return SOLRITRAInterceptorFactory.CreateClassProxy(target, @params, new IInterceptor[] { interceptor });
        }
        public static T CreateIRMSServerProxy<T>(T target, SOLRITRABasicServerInterceptor interceptor) where T : IRMSServer
        {
            return SOLRITRAInterceptorFactory.CreateIRMSServerProxy(target, new IInterceptor[] { interceptor });
        }
        public static T CreateIRMSModuleProxy<T>(T target, SOLRITRABasicServerInterceptor interceptor) where T : IRMSModule
        {
            return SOLRITRAInterceptorFactory.CreateIRMSModuleProxy(target, new IInterceptor[] { interceptor });
        }
        public static T CreateClassProxy<T>(T target, SOLRITRABasicServerInterceptor interceptor) where T : class
        {
            return SOLRITRAInterceptorFactory.CreateClassProxy(target, new IInterceptor[] { interceptor });
        }

        public static T CreateInterfaceProxy<T>(T target, SOLRITRABasicServerInterceptor interceptor) where T : class
        {
            return SOLRITRAInterceptorFactory.CreateInterfaceProxy(target, new IInterceptor[] { interceptor });
        }
    }
}
