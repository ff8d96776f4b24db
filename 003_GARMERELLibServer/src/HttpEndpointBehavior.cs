using System;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using GARMEREL.Lib.Server.Communications;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Classe responsável por adicionar o AntiXssProtection
    /// dificultando assim a adição de um input responsável
    /// por exceutar scripts javascripts maliciosos.
    /// </summary>
    internal class HttpEndpointBehavior : IEndpointBehavior
    {
        /// <summary>
        /// Realiza a adição de parâmetros de vinculação para implementar um contrato.
        /// </summary>
        /// <param name="endpoint">Endpoint de serviço.</param>
        /// <param name="bindingParameters">Parâmetros.</param>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Realiza a modificação ou extensão do objeto cliente correspondente.
        /// </summary>
        /// <param name="endpoint">Endpoint de serviço.</param>
        /// <param name="clientRuntime">Contrato do cliente.</param>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        /// <summary>
        /// Configura as operações de acordo com o AntiXSS.
        /// </summary>
        /// <param name="endpoint">Endpoint de serviço.</param>
        /// <param name="endpointDispatcher">Mensagens de entrada de um EndpointDispatcher.</param>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Somente quando for HTTP
            if (!ConfigOptions.Settings.Default.GetValue(ConfigOptions.RMSCONFIGOPTIONSENUM.ANTI_XSS_PROTECTION, true))
            {
                var webInvokeAttributeValidator = new Predicate<OperationDescription>(
                    operation => operation.Behaviors.Find<HttpOperationBehavior>() == null);

                var webGetAttributeValidator = new Predicate<OperationDescription>(
                    operation => operation.SyncMethod.CustomAttributes.Any(
                        a => a.AttributeType.Name.Equals("WebGetAttribute") &&
                             a.NamedArguments.Any(
                                 n => !n.TypedValue.Value.ToString().Contains("?"))));

                var httpWithInvalidRequest = endpoint.Contract.Operations
                    .Where(new Func<OperationDescription, bool>(webInvokeAttributeValidator))
                    .Where(new Func<OperationDescription, bool>(webGetAttributeValidator));

                foreach (OperationDescription operation in httpWithInvalidRequest)
                {
                    operation.Behaviors.Add(new HttpOperationBehavior());

                    Trace.WriteLine($"AntiXssProtection HttpOperationBehavior: ServiceEndpoint={endpoint.ListenUri.AbsoluteUri}, Contract.Operation={operation.Name}");
                }
            }
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new ServerMsgInspector());
        }

        /// <summary>
        /// Realiza a implementação de verificações de validação de
        /// ServiceEndpoint pretendidas.
        /// </summary>
        /// <param name="endpoint">Endpoint de serviço.</param>
        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
