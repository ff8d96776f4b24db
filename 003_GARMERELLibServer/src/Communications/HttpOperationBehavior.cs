/*
 * Puts an input-cleaning step in front of each WCF operation it is attached to.
 * ApplyDispatchBehavior replaces the operation's invoker with an AntiXssInvoker that keeps the
 * original invoker. For the synchronous call and the start of an asynchronous call, it passes the
 * inputs through SOLRITRAAntiXssProtection.CleanInputs first, then hands the result to that
 * original invoker. When the cleaned inputs differ from the received ones, it writes both to Trace
 * and to SOLRITRASnowden.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace GARMEREL.Lib.Server.Communications
{
    /// <summary>
    /// Proteção AntiXSS de uma operação HTTP do host: antes de executar a operação, retira das entradas
    /// de texto os trechos que executariam script no navegador (ver <see cref="SOLRITRAAntiXssProtection"/>).
    /// </summary>
    internal class HttpOperationBehavior : IOperationBehavior
    {
        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        /// <summary>
        /// Troca o executor da operação por um que limpa as entradas e chama o executor original.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The "Contract.Operation" name is used only in the log message; for example, contract
            // "IFoo" with operation "Bar" gives "IFoo.Bar".
            string operationName = operationDescription.DeclaringContract.Name + "." + operationDescription.Name;
            // The original invoker is kept inside the wrapper because it still performs the real
            // call; the wrapper only changes which inputs it receives.
            dispatchOperation.Invoker = new AntiXssInvoker(dispatchOperation.Invoker, operationName);
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        /// <summary>
        /// Executor que limpa as entradas da operação antes de repassá-las ao executor original.
        /// </summary>
        private sealed class AntiXssInvoker : IOperationInvoker
        {
            private readonly IOperationInvoker innerInvoker;
            private readonly string operationName;

            public AntiXssInvoker(IOperationInvoker innerInvoker, string operationName)
            {
                this.innerInvoker = innerInvoker;
                this.operationName = operationName;
            }

            public bool IsSynchronous
            {
                get { return innerInvoker.IsSynchronous; }
            }

            public object[] AllocateInputs()
            {
                return innerInvoker.AllocateInputs();
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                // Only the inputs are cleaned; the return value and the outputs come back from the
                // original invoker unchanged.
                return innerInvoker.Invoke(instance, CleanInputs(inputs), out outputs);
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                // Cleaning happens when the asynchronous call starts, because InvokeEnd receives
                // no inputs to clean.
                return innerInvoker.InvokeBegin(instance, CleanInputs(inputs), callback, state);
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                return innerInvoker.InvokeEnd(instance, out outputs, result);
            }

            private object[] CleanInputs(object[] inputs)
            {
                // ToArray builds the cleaned result as an array, so it can be compared position by
                // position and passed to the original invoker.
                object[] cleanInputs = SOLRITRAAntiXssProtection.CleanInputs(inputs, false).ToArray();

                // SequenceEqual compares each position with Equals, so string inputs count as
                // changed only when their text differs; a log entry is written only in that case,
                // and the cleaned array is passed on either way.
                if (!inputs.SequenceEqual(cleanInputs))
                {
                    // Both the raw and the cleaned values are joined with commas, so the log shows
                    // exactly what was removed from each input.
                    string message = "AntiXssProtection Invoke: " + operationName + ", Entry=" + String.Join(",", inputs) + ", CleanEntry=" + String.Join(",", cleanInputs) + " ";
                    Trace.WriteLine(message);
                    GARMEREL.Lib.Log.SOLRITRASnowden.Write(message);
                }

                return cleanInputs;
            }
        }
    }
}
