using System;
using GARMEREL.Lib;
using GARMEREL.Lib.Communications;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// SOLRITRAFrameHtmlServer<br />
    /// 
    /// Descrição:
    /// Classe que abstrai as informações de login e metodos dos serviços REST do FrameHtml. <br />
    /// </summary>
    /// <seealso cref="GARMEREL.Lib.Server.SOLRITRAServer" />
    [System.ServiceModel.ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [EnableCORS()]
    [EnableFrameHtmlMessageInspector()]
    public abstract class SOLRITRAFrameHtmlBaseServer : SOLRITRAServer, IRMSServerAutoRegister
    {
        #region Classe de Definições de Metodos

        #region Constantes        

        /// <summary>
        /// Mimetype application/json
        /// </summary>
        public const string CONTENT_TYPE_APP_JSON = "application/json; charset=utf-8";

        /// <summary>
        /// Mimetype application/xml
        /// </summary>
        public const string CONTENT_TYPE_APP_XML = "application/xml; charset=utf-8";
        #endregion

        #region Propriedades        

        /// <summary>
        /// Recupera o contexto da execução atual
        /// </summary>
        public SOLRITRAContext Context { get { return GetCurrentContext(); } }
        #endregion

        #region Métodos Protegidos 

        /// <summary>
        /// Recupera o contexto atual da sessao
        /// </summary>
        /// <returns></returns>
        protected virtual SOLRITRAContext GetCurrentContext()
        {
            var contextFrameHtml = System.ServiceModel.OperationContext.Current.Extensions.Find<SOLRITRAFrameHtmlContext>();

            if (contextFrameHtml == null)
                return null;

            //Preenche os campos caso nao tenha vindo do stream
            contextFrameHtml.Environment.Value = SOLRITRAEnvironment.FrameHTML;
            contextFrameHtml.CodUsuario.Value = SOLRITRAContextManager.Principal.Identity.Name;

            return contextFrameHtml.ToSOLRITRAContext();
        }
        #endregion

        #endregion
    }
}
