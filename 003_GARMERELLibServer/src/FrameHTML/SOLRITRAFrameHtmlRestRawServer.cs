using System.ServiceModel;
using System.ServiceModel.Web;

using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Communications;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server.FrameHTML
{
    /// <summary>
    /// SOLRITRAFrameHtmlRestRawServer<br />
    /// 
    /// Descrição:
    /// Classe que abstrai as informações de login e metodos dos serviços REST Raw do FrameHtml. <br />
    /// </summary>
    /// <seealso cref="GARMEREL.Lib.Server.SOLRITRAServer" />
    [SOLRITRAServerInfo(typeof(Resources), "SLibSOLRITRAFrameHtmlRestRawServer", "G")]
    [System.ServiceModel.ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [SOLRITRARestRawService("rest/")]
    public class SOLRITRAFrameHtmlRestRawServer : SOLRITRAFrameHtmlBaseServer, IRMSServerAutoRegister 
    {        
        #region Construtores
        /// <summary>
        /// Inicializa um novo <see cref="SOLRITRAFrameHtmlRestRawServer"/>
        /// </summary>
        public SOLRITRAFrameHtmlRestRawServer() : base()
        {
            
        }
        #endregion
    }
}
