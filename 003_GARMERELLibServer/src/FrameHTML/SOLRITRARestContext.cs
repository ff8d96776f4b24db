using System;
using System.Collections.Generic;
using GARMEREL.Lib;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.IO;
using GARMEREL.Lib.Communications;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// Serviço Rest para o FrameHTML.Classe que provê suporte ao acesso a informações do contexto do GARMEREL
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [SOLRITRAServerInfo("SOLRITRARestContext", "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;S;T;U;V;W;X;Y;Z;0")]
    [SOLRITRAIgnoreWCFBinding]
    public class SOLRITRARestContext : SOLRITRAFrameHtmlRestRawServer, IRMSRestContext
    {
        #region Métodos de Contexto

        /// <summary>
        /// Recupera último contexto salvo (criado no login no GARMEREL Desktop ou última alteração no FrameHTML)
        /// </summary>
        /// <param name="user">Informação do nome do usuário (E)</param>
        /// <returns></returns>
        public Stream GetLastContext(string user)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;

            // Atualmente só aceita CODSISTEMA = 'F' - FrameHTML
            var env = SOLRITRAEnvironment.FrameHTML;

            // Cria um SOLRITRAContext para ler no banco
            var solritraContext = new SOLRITRAContext() { CodUsuario = SOLRITRAContextManager.Principal.Identity.Name, Environment = env };

            // Utiliza manager que traz o contexto do usuario
            var context = SOLRITRAFrameHtmlContextManager.LoadLastUserContext(solritraContext);

            // Efetua o Serialize
            string json = SOLRITRAJsonSerializer.Serialize(context, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = false });

            return SOLRITRAFrameHtmlUtils.StringToStream(json);
        }

        /// <summary>
        /// Salva item do contexto do usuário
        /// </summary>
        /// <param name="data">Stream com item gravado em formato json</param>
        /// <param name="user">Informação do nome do usuário (E)</param>
        /// <param name="item">Informação do item em questão que será alterado</param>
        /// <returns></returns>
        public Stream SaveContextItem(Stream data, string user, string item)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;

            // Atualmente só aceita CODSISTEMA = 'F' - FrameHTML
            var env = SOLRITRAEnvironment.FrameHTML;

            // Cria um SOLRITRAContext para ler no banco
            var solritraContext = new SOLRITRAContext() { CodUsuario = SOLRITRAContextManager.Principal.Identity.Name, Environment = env };

            // Utiliza manager que traz o contexto do usuario
            var context = SOLRITRAFrameHtmlContextManager.LoadLastUserContext(solritraContext);

            // Le os dados que estão no stream
            var contextDataJson = SOLRITRAFrameHtmlUtils.StreamToString(data);

            // Faz a deserialização para a lista de item de contexto
            var settings = new SOLRITRAJsonSerializerSettings() { UseCustomConverters = false };
            var listContextItem = (List<SOLRITRAFrameHtmlContextItem>)SOLRITRAJsonSerializer.Deserialize(contextDataJson, typeof(List<SOLRITRAFrameHtmlContextItem>), settings);

            if (listContextItem != null && listContextItem.Count > 0)
            {
                // Atribui os valores da enumeração
                listContextItem.ForEach(i => SetContextItemValue(i, context));

                // Efetua o o update no banco para os novos valores
                SOLRITRAFrameHtmlContextManager.SaveLastUserContext(context);
            }

            // Serializa o contexto para retornar o que foi obtido do banco
            string json = SOLRITRAJsonSerializer.Serialize(context, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = false });

            return SOLRITRAFrameHtmlUtils.StringToStream(json);
        }

        /// <summary>
        /// Prepara o item que retorna do stream. Atribui os valores contidos na propriedade value 
        /// para suas determinantes na enumeração do Context.
        /// </summary>
        /// <param name="item">Item do contexto se estiver em formato json</param>
        /// <param name="context">Informações do contexto, enumerável do servico</param>
        /// <returns></returns>
        private SOLRITRAFrameHtmlContextItem SetContextItemValue(SOLRITRAFrameHtmlContextItem item, SOLRITRAFrameHtmlContext context)
        {
            switch (item.Name)
            {
                case "codColigada":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.CodColigada.Value = (int)item.Value;
                    break;
                case "codLocPrt":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.CodLocPrt.Value = (int)item.Value;
                    break;
                case "idPrj":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.IdPrj.Value = (int)item.Value;
                    break;
                case "codFilial":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.CodFilial.Value = (int)item.Value;
                    break;
                case "codUnidadeBib":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.CodUnidadeBib.Value = (int)item.Value;
                    break;
                case "codTipoCurso":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.CodTipoCurso.Value = (int)item.Value;
                    break;
                case "eduTipoUsr":
                    item.Value = item.Value == null ? "-1" : Convert.ToString(item.Value);
                    context.EduTipoUsr.Value = (string)item.Value;
                    break;
                case "rhTipoUsr":
                    item.Value = item.Value == null ? "-1" : Convert.ToString(item.Value);
                    context.RhTipoUsr.Value = (string)item.Value;
                    break;
                case "chapaFuncionario":
                    item.Value = item.Value == null ? "-1" : Convert.ToString(item.Value);
                    context.ChapaFuncionario.Value = (string)item.Value;
                    break;
                case "codigoExterno":
                    item.Value = item.Value == null ? "-1" : Convert.ToString(item.Value);
                    context.CodigoExterno.Value = (string)item.Value;
                    break;
                case "exercicioFiscal":
                    item.Value = item.Value == null ? -1 : Convert.ToInt32(item.Value);
                    context.ExercicioFiscal.Value = (int)item.Value;
                    break;
            }

            return item;
        }
        #endregion

        #region Métodos de Filtros

        /// <summary>
        /// Recupera as opcoes do último contexto para o item em questão e a mensagem de Multiplos valores
        /// </summary>
        /// <param name="user">Informação do nome do usuário (E)</param>
        /// <param name="item">Nome do Item do contexto</param> 
        /// <param name="module">Nome do Modulo em questão</param>
        /// <returns></returns>
        public Stream GetContextItemInfo(string user, string item, string module)
        {
            WebOperationContext.Current.OutgoingResponse.ContentType = CONTENT_TYPE_APP_JSON;

            string message = string.Empty, noOptionMessage = string.Empty;

            var options = SOLRITRAFrameHtmlContextManager.GetContextItemOptions(this.Context, item, module);

            //Recupera as mensagens para o item em questão
            SOLRITRAFrameHtmlContextManager.GetContextItemMessages(this.Context, item, ref message, ref noOptionMessage);

            SOLRITRAFrameHtmlContextItemInfo contextItemInfo = new SOLRITRAFrameHtmlContextItemInfo()
            {
                Message = message,
                NoOptionMessage = noOptionMessage,
                Options = options
            };

            string json = SOLRITRAJsonSerializer.Serialize(contextItemInfo, new SOLRITRAJsonSerializerSettings() { UseCustomConverters = false });

            return SOLRITRAFrameHtmlUtils.StringToStream(json);
        }

        #endregion

    }
}
