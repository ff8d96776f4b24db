#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARMEREL.Lib.Server.FolderService
{
    /// <summary>
    /// Cliente SOAP do serviço FolderService do ECM/Fluig (webdesk/FolderService), gerado a partir do WSDL;
    /// contém apenas a operação usada pelo RMSECMServices (leitura da árvore de pastas).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "FolderServicePortBinding", Namespace = "http://ws.dm.ecm.technology.totvs.com/")]
    public class FolderServiceService : SoapHttpClientProtocol
    {
        public FolderServiceService()
        {
            this.Url = "http://localhost:8080/webdesk/FolderService";
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.dm.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.dm.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("folders", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public documentDto[] getSubFolders([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int documentId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string colleagueId)
        {
            object[] results = this.Invoke("getSubFolders", new object[] { username, password, companyId, documentId, colleagueId });
            return ((documentDto[])(results[0]));
        }
    }

    /// <summary>
    /// Documento (ou pasta) do ECM.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dm.ecm.technology.totvs.com/")]
    public class documentDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int documentId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int parentDocumentId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string documentDescription { get; set; }
    }

    /// <summary>
    /// Arquivo anexo enviado na criação de um documento.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dm.ecm.technology.totvs.com/")]
    public class attachment
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string fileName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified, DataType = "base64Binary")]
        public byte[] filecontent { get; set; }
    }

    /// <summary>
    /// Mensagem de retorno das operações do ECM ("ok" ou o erro).
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dm.ecm.technology.totvs.com/")]
    public class webServiceMessage
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int documentId { get; set; }

        [XmlElement("webServiceMessage", Form = XmlSchemaForm.Unqualified)]
        public string webServiceMessage1 { get; set; }
    }
}
#pragma warning restore 1591
