using System.ServiceModel;
using System.ServiceModel.Web;

using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Communications;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// SOLRITRAFrameHtmlRestServer<br />
    /// 
    /// Descrição:
    /// Classe que abstrai as informações de login e metodos dos serviços REST do FrameHtml. <br />
    /// </summary>
    /// <seealso cref="GARMEREL.Lib.Server.SOLRITRAServer" />
    [System.ServiceModel.ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [SOLRITRARestService("rest/")]
    [SOLRITRAServerInfo(typeof(Resources), "SLibSOLRITRAFrameHtmlRestServer", "G")]
    public class SOLRITRAFrameHtmlRestServer : SOLRITRAFrameHtmlBaseServer, IRMSServerAutoRegister 
    {        
        #region Construtores
        /// <summary>
        /// Inicializa um novo <see cref="SOLRITRAFrameHtmlRestServer"/>
        /// </summary>
        public SOLRITRAFrameHtmlRestServer()
        {
            
        }
        #endregion
    }
}
