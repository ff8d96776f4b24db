using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security.Authentication;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Text;
using System.Xml;
using GARMEREL.Lib.Communications;
using GARMEREL.Lib.Interfaces.FrameHTML;
using GARMEREL.Lib.Interfaces.RestService;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// Comportamento dos endpoints REST (WebHttpBinding) publicados pelo broker, a partir dos atributos do servidor:
    /// <list type="bullet">
    /// <item>[EnableFrameHtmlMessageInspector]: cada operação faz o login de serviço (<see cref="SOLRITRARestAuthenticate"/>,
    /// chaves FrameHTMLUser/FrameHTMLPassword), salvo as marcadas com [AllowAnonymous] ou com a rota que não requer
    /// autenticação (<see cref="SOLRITRABaseService.RequireAuthentication"/>), e recebe no OperationContext o
    /// <see cref="SOLRITRAFrameHtmlContext"/> (o último contexto salvo do usuário) que o GetCurrentContext lê;</item>
    /// <item>[EnableCORS]: as respostas levam os cabeçalhos Access-Control-Allow-*;</item>
    /// <item>todo erro (do login, da operação ou da leitura da requisição) responde com status HTTP e corpo JSON
    /// (a entidade de resposta do FrameHTML), sem a falha SOAP que o Mono não consegue escrever num endpoint REST;</item>
    /// <item>a requisição sem Content-Type é aceita (no Mono ela derrubava o Host) e, no FrameHTML, todo corpo chega cru
    /// às operações (Stream).</item>
    /// </list>
    /// </summary>
    internal class SOLRITRAFrameHtmlBehavior : IEndpointBehavior
    {
        private const string CONTENT_TYPE_APP_JSON = "application/json; charset=utf-8";

        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Binding, Binding> _bindings = new System.Runtime.CompilerServices.ConditionalWeakTable<Binding, Binding>();

        private readonly bool _cors;

        private SOLRITRAFrameHtmlBehavior(bool cors)
        {
            _cors = cors;
        }

        #region Aplicação

        /// <summary>
        /// Aplica ao endpoint REST os comportamentos que os atributos do servidor pedem.
        /// </summary>
        internal static void Apply(ServiceEndpoint endpoint, Type serviceType)
        {
            // O corpo das operações do FrameHTML (Stream) vem cru, qualquer que seja o Content-Type
            bool frameHtml = Attribute.IsDefined(serviceType, typeof(EnableFrameHtmlMessageInspector), true);
            // Um binding por servidor: os endpoints dele dividem o endereço
            endpoint.Binding = _bindings.GetValue(endpoint.Binding, b => EncodingBindingElement.CreateBinding((WebHttpBinding)b, frameHtml ? new RawContentTypeMapper() : null));
            if (frameHtml)
            {
                SOLRITRABaseService service = (SOLRITRABaseService)Attribute.GetCustomAttribute(serviceType, typeof(SOLRITRABaseService), true);
                bool requireAuthentication = service == null || service.RequireAuthentication;
                foreach (OperationDescription operation in endpoint.Contract.Operations)
                    operation.Behaviors.Add(new OperationBehavior(requireAuthentication && !IsAnonymous(serviceType, operation.SyncMethod)));
            }
            endpoint.EndpointBehaviors.Add(new SOLRITRAFrameHtmlBehavior(Attribute.IsDefined(serviceType, typeof(EnableCORS), true)));
        }

        /// <summary>
        /// A operação (no contrato ou na classe do servidor) está marcada com [AllowAnonymous].
        /// </summary>
        private static bool IsAnonymous(Type serviceType, MethodInfo contractMethod)
        {
            if (contractMethod == null)
                return false;
            MethodInfo method = serviceType.GetMethod(contractMethod.Name, contractMethod.GetParameters().Select(p => p.ParameterType).ToArray());
            return contractMethod.IsDefined(typeof(AllowAnonymousAttribute), true) || (method != null && method.IsDefined(typeof(AllowAnonymousAttribute), true));
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new ErrorHandler());
            if (_cors)
                endpointDispatcher.DispatchRuntime.MessageInspectors.Add(new CorsInspector());
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion

        #region Resposta de erro

        /// <summary>
        /// Status HTTP do erro: 401 no login de serviço recusado, 400 na entrada que não pôde ser lida, 500 nos demais.
        /// </summary>
        private static HttpStatusCode GetStatusCode(Exception e)
        {
            if (e is AuthenticationException)
                return HttpStatusCode.Unauthorized;
            if (e is FormatException || e is InvalidCastException || e is Newtonsoft.Json.JsonException || e is System.Runtime.Serialization.SerializationException)
                return HttpStatusCode.BadRequest;
            return HttpStatusCode.InternalServerError;
        }

        /// <summary>
        /// Corpo JSON do erro, na forma da resposta da API do FrameHTML ({"messages":[{code, detail, type}], ...}).
        /// </summary>
        private static string GetErrorJson(Exception e, HttpStatusCode status)
        {
            SOLRITRAFrameHtmlResponse response = new SOLRITRAFrameHtmlResponse();
            response.Messages.Add(new SOLRITRAFrameHtmlMessage { Code = ((int)status).ToString(), Detail = e.Message, Type = "error" });
            return SOLRITRAJsonSerializer.Serialize(response, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = true });
        }

        private static Exception Unwrap(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            return e;
        }

        /// <summary>
        /// Erros de antes da operação (ex.: parâmetro da URL que não converte): a resposta é JSON, não a falha SOAP.
        /// </summary>
        private class ErrorHandler : IErrorHandler
        {
            /// <summary>
            /// false: no Mono, true faria o despacho não responder nada.
            /// </summary>
            public bool HandleError(Exception error)
            {
                return false;
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                Exception e = Unwrap(error);
                HttpStatusCode status = GetStatusCode(e);
                fault = Message.CreateMessage(version, null, new JsonBodyWriter(GetErrorJson(e, status)));
                fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
                HttpResponseMessageProperty http = new HttpResponseMessageProperty { StatusCode = status };
                http.Headers[HttpResponseHeader.ContentType] = CONTENT_TYPE_APP_JSON;
                fault.Properties.Add(HttpResponseMessageProperty.Name, http);
            }
        }

        /// <summary>
        /// Escreve o JSON pelo escritor JSON do WebHttpBinding (infoset XML do JSON).
        /// </summary>
        private class JsonBodyWriter : BodyWriter
        {
            private readonly string _json;

            public JsonBodyWriter(string json) : base(true)
            {
                _json = json;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(_json), XmlDictionaryReaderQuotas.Max))
                    writer.WriteNode(reader, false);
            }
        }

        #endregion

        #region Operações do FrameHTML

        /// <summary>
        /// Troca o invocador da operação pelo que faz o login de serviço e põe o contexto do FrameHTML.
        /// </summary>
        private class OperationBehavior : IOperationBehavior
        {
            private readonly bool _authenticate;

            public OperationBehavior(bool authenticate)
            {
                _authenticate = authenticate;
            }

            public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
            {
            }

            public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
            {
                dispatchOperation.Invoker = new Invoker(dispatchOperation.Invoker, operationDescription.SyncMethod, _authenticate);
            }

            public void Validate(OperationDescription operationDescription)
            {
            }
        }

        /// <summary>
        /// Faz o login de serviço, põe o <see cref="SOLRITRAFrameHtmlContext"/> no OperationContext e chama a operação;
        /// um erro vira a resposta JSON com o status HTTP (as operações do FrameHTML respondem Stream).
        /// </summary>
        private class Invoker : IOperationInvoker
        {
            private readonly IOperationInvoker _inner;
            private readonly MethodInfo _method;
            private readonly bool _authenticate;

            public Invoker(IOperationInvoker inner, MethodInfo method, bool authenticate)
            {
                _inner = inner;
                _method = method;
                _authenticate = authenticate;
            }

            public bool IsSynchronous
            {
                get { return true; }
            }

            public object[] AllocateInputs()
            {
                return _inner != null ? _inner.AllocateInputs() : new object[_method.GetParameters().Length];
            }

            public object Invoke(object instance, object[] inputs, out object[] outputs)
            {
                outputs = new object[0];
                try
                {
                    if (_authenticate)
                    {
                        try
                        {
                            new SOLRITRARestAuthenticate().Authenticate();
                        }
                        catch (SOLRITRAApplicationException e)
                        {
                            throw new AuthenticationException(e.Message, e);
                        }

                        SOLRITRAContext context = new SOLRITRAContext() { CodUsuario = SOLRITRAContextManager.Principal.Identity.Name, Environment = SOLRITRAEnvironment.FrameHTML };
                        OperationContext.Current.Extensions.Add(SOLRITRAFrameHtmlContextManager.LoadLastUserContext(context));
                    }

                    // Corpo que não é JSON: entrada ilegível (400), não o erro da operação (500) que o data server responderia
                    for (int i = 0; i < inputs.Length; i++)
                        if (inputs[i] is Stream)
                        {
                            string body = SOLRITRAFrameHtmlUtils.StreamToString((Stream)inputs[i]);
                            if (body.Length > 0)
                                Newtonsoft.Json.Linq.JToken.Parse(body);
                            inputs[i] = SOLRITRAFrameHtmlUtils.StringToStream(body);
                        }

                    return _inner != null ? _inner.Invoke(instance, inputs, out outputs) : _method.Invoke(instance, inputs);
                }
                catch (Exception error)
                {
                    if (!typeof(Stream).IsAssignableFrom(_method.ReturnType))
                        throw;

                    Exception e = Unwrap(error);
                    HttpStatusCode status = GetStatusCode(e);
                    WebOperationContext.Current.OutgoingResponse.StatusCode = status;
                    WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;
                    return SOLRITRAFrameHtmlUtils.StringToStream(GetErrorJson(e, status));
                }
            }

            public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
            {
                throw new NotSupportedException();
            }

            public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region Codificação

        /// <summary>
        /// Todo Content-Type lido como corpo cru (as operações do FrameHTML recebem Stream).
        /// </summary>
        private class RawContentTypeMapper : WebContentTypeMapper
        {
            public override WebContentFormat GetMessageFormatForContentType(string contentType)
            {
                return WebContentFormat.Raw;
            }
        }

        /// <summary>
        /// Codificação do WebHttpBinding que aceita a requisição sem Content-Type (lida como application/octet-stream):
        /// o codificador do Mono lança ArgumentNullException fora do despacho, e a exceção derruba o Host.
        /// </summary>
        private class EncodingBindingElement : MessageEncodingBindingElement
        {
            private readonly WebMessageEncodingBindingElement _inner;

            private EncodingBindingElement(WebMessageEncodingBindingElement inner)
            {
                _inner = inner;
            }

            internal static Binding CreateBinding(WebHttpBinding binding, WebContentTypeMapper mapper)
            {
                BindingElementCollection elements = binding.CreateBindingElements();
                WebMessageEncodingBindingElement encoding = elements.Find<WebMessageEncodingBindingElement>();
                if (mapper != null)
                    encoding.ContentTypeMapper = mapper;
                elements[elements.IndexOf(encoding)] = new EncodingBindingElement(encoding);
                return new CustomBinding(elements);
            }

            public override MessageVersion MessageVersion
            {
                get { return _inner.MessageVersion; }
                set { _inner.MessageVersion = value; }
            }

            public override MessageEncoderFactory CreateMessageEncoderFactory()
            {
                return new EncoderFactory(_inner.CreateMessageEncoderFactory());
            }

            public override BindingElement Clone()
            {
                return new EncodingBindingElement((WebMessageEncodingBindingElement)_inner.Clone());
            }

            public override T GetProperty<T>(BindingContext context)
            {
                return _inner.GetProperty<T>(context);
            }

            public override bool CanBuildChannelListener<TChannel>(BindingContext context)
            {
                return context.CanBuildInnerChannelListener<TChannel>();
            }

            public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
            {
                context.BindingParameters.Add(this);
                return context.BuildInnerChannelListener<TChannel>();
            }

            private class EncoderFactory : MessageEncoderFactory
            {
                private readonly MessageEncoder _encoder;

                public EncoderFactory(MessageEncoderFactory inner)
                {
                    _encoder = new Encoder(inner.Encoder);
                }

                public override MessageEncoder Encoder
                {
                    get { return _encoder; }
                }

                public override MessageVersion MessageVersion
                {
                    get { return _encoder.MessageVersion; }
                }
            }

            private class Encoder : MessageEncoder
            {
                private readonly MessageEncoder _inner;

                public Encoder(MessageEncoder inner)
                {
                    _inner = inner;
                }

                public override string ContentType
                {
                    get { return _inner.ContentType; }
                }

                public override string MediaType
                {
                    get { return _inner.MediaType; }
                }

                public override MessageVersion MessageVersion
                {
                    get { return _inner.MessageVersion; }
                }

                public override bool IsContentTypeSupported(string contentType)
                {
                    return contentType == null || _inner.IsContentTypeSupported(contentType);
                }

                public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
                {
                    return _inner.ReadMessage(buffer, bufferManager, contentType);
                }

                public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
                {
                    return _inner.ReadMessage(stream, maxSizeOfHeaders, contentType);
                }

                public override void WriteMessage(Message message, Stream stream)
                {
                    _inner.WriteMessage(message, stream);
                }

                public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
                {
                    return _inner.WriteMessage(message, maxMessageSize, bufferManager, messageOffset);
                }
            }
        }

        #endregion

        #region CORS

        /// <summary>
        /// Cabeçalhos CORS nas respostas dos serviços com [EnableCORS].
        /// </summary>
        private class CorsInspector : IDispatchMessageInspector
        {
            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                if (reply == null)
                    return;
                HttpResponseMessageProperty http;
                if (reply.Properties.ContainsKey(HttpResponseMessageProperty.Name))
                    http = (HttpResponseMessageProperty)reply.Properties[HttpResponseMessageProperty.Name];
                else
                    reply.Properties.Add(HttpResponseMessageProperty.Name, http = new HttpResponseMessageProperty());
                http.Headers["Access-Control-Allow-Origin"] = "*";
                http.Headers["Access-Control-Allow-Methods"] = "GET, POST, PUT, PATCH, DELETE, OPTIONS";
                http.Headers["Access-Control-Allow-Headers"] = "Content-Type, Authorization";
            }
        }

        #endregion
    }
}
