#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace GARMEREL.Lib.Server.SOLRITRAMarketPlaceWS
{
    /// <summary>
    /// Cliente SOAP do web service do VALRELIN SHARE (MarketPlace), no endereço do parâmetro GPARAMS.RESOURCEWS;
    /// gerado a partir do WSDL do serviço, contém apenas as operações usadas pela exportação de objetos
    /// (SOLRITRAImpExpExportProcServer) e pelo cadastro de usuário (SOLRITRAImpExpUtilsServer).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "SOLRITRAMarketPlaceWSSoap", Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAMarketPlaceWS : SoapHttpClientProtocol
    {
        public SOLRITRAMarketPlaceWS()
        {
            this.Url = "http://localhost/MarketPlaceWS/SOLRITRAMarketPlaceWS.asmx";
        }

        /// <summary>
        /// Verifica o usuário e a senha no VALRELIN SHARE; o primeiro item indica se o usuário é válido.
        /// </summary>
        [SoapDocumentMethod("http://www.valrelin.com/VerifyUser", RequestNamespace = "http://www.valrelin.com/", ResponseNamespace = "http://www.valrelin.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool[] VerifyUser(string user, string pass)
        {
            object[] results = this.Invoke("VerifyUser", new object[] { user, pass });
            return ((bool[])(results[0]));
        }

        /// <summary>
        /// Cadastra um usuário no VALRELIN SHARE; retorna vazio ou a mensagem de erro.
        /// </summary>
        [SoapDocumentMethod("http://www.valrelin.com/InsertUsuario", RequestNamespace = "http://www.valrelin.com/", ResponseNamespace = "http://www.valrelin.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string InsertUsuario(string user, string pass, string email)
        {
            object[] results = this.Invoke("InsertUsuario", new object[] { user, pass, email });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Envia a senha do usuário para o seu e-mail; retorna vazio ou a mensagem de erro.
        /// </summary>
        [SoapDocumentMethod("http://www.valrelin.com/ForgotPass", RequestNamespace = "http://www.valrelin.com/", ResponseNamespace = "http://www.valrelin.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ForgotPass(string user, string email)
        {
            object[] results = this.Invoke("ForgotPass", new object[] { user, email });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Publica um objeto exportado no VALRELIN SHARE.
        /// </summary>
        [SoapDocumentMethod("http://www.valrelin.com/InsertContentNew", RequestNamespace = "http://www.valrelin.com/", ResponseNamespace = "http://www.valrelin.com/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string InsertContentNew(string nomeItem, string criador, string responsavel, string email, string produto, string segmento, string versaoObj, string nomeArquivo,
            [System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] imgEmByte, string descricao, string palavraChave, string tipo,
            [System.Xml.Serialization.XmlElement(DataType = "base64Binary")] byte[] preview, string url, string idioma, DateTime validadeInicial, DateTime validadeFinal, bool ativo,
            string requisito, string tipoBanco, string guid)
        {
            object[] results = this.Invoke("InsertContentNew", new object[] { nomeItem, criador, responsavel, email, produto, segmento, versaoObj, nomeArquivo,
                imgEmByte, descricao, palavraChave, tipo, preview, url, idioma, validadeInicial, validadeFinal, ativo, requisito, tipoBanco, guid });
            return ((string)(results[0]));
        }
    }
}
#pragma warning restore 1591
