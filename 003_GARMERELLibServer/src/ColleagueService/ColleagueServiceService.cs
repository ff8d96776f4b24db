#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARMEREL.Lib.Server.ColleagueService
{
    /// <summary>
    /// Cliente SOAP do serviço ColleagueService do Fluig (webdesk/ColleagueService), gerado a partir do WSDL
    /// do Fluig; contém apenas as operações usadas pelo SOLRITRAFluigIntegrationServer.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ColleagueServicePortBinding", Namespace = "http://ws.foundation.ecm.technology.totvs.com/")]
    public class ColleagueServiceService : SoapHttpClientProtocol
    {
        public ColleagueServiceService()
        {
            this.Url = "http://localhost:8080/webdesk/ColleagueService";
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.foundation.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.foundation.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public colleagueDto[] getColleague([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string colleagueId)
        {
            object[] results = this.Invoke("getColleague", new object[] { username, password, companyId, colleagueId });
            return ((colleagueDto[])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.foundation.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.foundation.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public colleagueDto[] getColleaguesMail([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string mail)
        {
            object[] results = this.Invoke("getColleaguesMail", new object[] { username, password, companyId, mail });
            return ((colleagueDto[])(results[0]));
        }
    }

    /// <summary>
    /// Usuário (colleague) do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.foundation.ecm.technology.totvs.com/")]
    public class colleagueDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string colleagueId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string colleagueName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string login { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string mail { get; set; }
    }
}
#pragma warning restore 1591
