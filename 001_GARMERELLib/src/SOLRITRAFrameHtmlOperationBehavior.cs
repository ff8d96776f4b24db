/*
 * Wraps a WCF operation's dispatch invoker so that each call's arguments first pass through
 * SOLRITRAAntiXssProtection.CleanInputs before the original invoker runs. ApplyDispatchBehavior
 * must run first: it stores the existing invoker and the "Contract.Operation" name, then installs
 * this object in its place. Invoke logs both argument sets when they differ and forwards the
 * returned copy. The async pair runs Invoke on a task, packing the result and outputs into a tuple
 * that InvokeEnd unpacks.
 */
using System;
using System.Linq;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Diagnostics;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Class responsible for intercepting SOAP messages in Web Services to apply antiXss protection
    /// </summary>
    internal class SOLRITRAFrameHtmlOperationBehavior : IOperationBehavior, IOperationInvoker
    {
        IOperationInvoker _innerOperationInvoker;
        object[] _outputs;
        String _endpointOperation;

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }

        public object[] AllocateInputs()
        {
            return _innerOperationInvoker.AllocateInputs();
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            // The current invoker is captured before this instance replaces it; in the other order
            // Invoke would forward to itself.
            _innerOperationInvoker = dispatchOperation.Invoker;
            _endpointOperation = operationDescription.DeclaringContract.Name + "." + operationDescription.Name;
            dispatchOperation.Invoker = this;
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            var inputsClean = SOLRITRAAntiXssProtection.CleanInputs(inputs, false).ToArray();

            // SequenceEqual compares element by element with Equals, so a log entry is written
            // only when at least one argument differs from its counterpart.
            if (!inputs.SequenceEqual(inputsClean))
            {                
                var message = "AntiXssProtection Invoke: " + _endpointOperation + ", Entry=" + String.Join(",", inputs) + ", CleanEntry=" + String.Join(",", inputsClean) + " ";
                Trace.WriteLine(message);
                Log.SOLRITRASnowden.Write(message);
            }

            return _innerOperationInvoker.Invoke(instance, inputsClean, out outputs);
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            // Passing state makes it the task's AsyncState, so the returned task can serve as the
            // IAsyncResult handed back to WCF.
            var invokeTask = Task<object>.Factory.StartNew(o =>
            {
                object[] invokeOutputs;
                var invokeResult = Invoke(instance, inputs, out invokeOutputs);
                return Tuple.Create(invokeResult, invokeOutputs);
            }, state);
            
            if (callback != null)
                invokeTask.ContinueWith(res => callback(invokeTask));

            return invokeTask;
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            // Result blocks until the task ends and rethrows a failure from Invoke wrapped in an
            // AggregateException.
            var invokeResult = (Tuple<object, object[]>)((Task<object>)result).Result;
            outputs = invokeResult.Item2;
            return invokeResult.Item1;
        }

        public bool IsSynchronous
        {
            get { return _innerOperationInvoker.IsSynchronous; }
        }

        public void Validate(OperationDescription operationDescription) { }
    }

}
