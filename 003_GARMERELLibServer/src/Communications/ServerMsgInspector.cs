using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using GARMEREL.Lib.Interfaces;

namespace GARMEREL.Lib.Server.Communications
{
    /// <summary>
    /// Lado servidor do <see cref="ClientMsgInspector"/>: ao receber uma chamada, torna contexto corrente o usuário
    /// (<see cref="CorporePrincipal"/>) que o cliente mandou no cabeçalho da mensagem; ao responder, limpa o contexto,
    /// para que a thread não leve o usuário para a próxima chamada.
    /// </summary>
    internal class ServerMsgInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            SOLRITRAContextManager.SetContextData(GetPrincipal(request));
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            SOLRITRAContextManager.SetContextData(null);
        }

        /// <summary>
        /// Principal do cabeçalho "CorporePrincipal" da mensagem, ou null se ela não o tem (ex.: REST, que autentica na operação).
        /// </summary>
        private static CorporePrincipal GetPrincipal(Message request)
        {
            MessageHeaders headers = request.Headers;
            int index = headers.FindHeader(SOLRITRAConsts.DefaultHeaderIdentityName, SOLRITRAConsts.DefaultHeaderIdentityNamespace);
            if (index < 0)
                return null;

            try
            {
                return headers.GetHeader<CorporePrincipal>(index);
            }
            catch (Exception ex)
            {
                Trace.WriteLine("ServerMsgInspector: cabeçalho " + SOLRITRAConsts.DefaultHeaderIdentityName + " inválido em " + headers.Action + ": " + ex.Message);
                return null;
            }
        }
    }
}
