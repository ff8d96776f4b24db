#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;
using GARMEREL.Lib.Server.FolderService;

namespace GARMEREL.Con.WebService.DocumentService
{
    /// <summary>
    /// Cliente SOAP do serviço DocumentService do ECM/Fluig (webdesk/DocumentService), gerado a partir do WSDL;
    /// contém apenas a operação usada pelo RMSECMServices (envio de documento simples).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "DocumentServicePortBinding", Namespace = "http://ws.dm.webdesk.technology.midatix.com/")]
    public partial class DocumentServiceService : SoapHttpClientProtocol
    {
        public DocumentServiceService()
        {
            this.Url = "http://localhost:8080/webdesk/DocumentService";
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.dm.webdesk.technology.midatix.com/", ResponseNamespace = "http://ws.dm.webdesk.technology.midatix.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public webServiceMessage[] createSimpleDocument([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int parentDocumentId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string publisherId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string documentDescription, [XmlArray(Form = XmlSchemaForm.Unqualified)][XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] attachment[] Attachments)
        {
            object[] results = this.Invoke("createSimpleDocument", new object[] { username, password, companyId, parentDocumentId, publisherId, documentDescription, Attachments });
            return ((webServiceMessage[])(results[0]));
        }
    }
}
#pragma warning restore 1591
