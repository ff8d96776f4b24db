#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARMEREL.Lib.Server.ECMColleagueService
{
    /// <summary>
    /// Cliente SOAP do serviço ECMColleagueService do Fluig (webdesk/ECMColleagueService), gerado a partir do
    /// WSDL do Fluig; contém apenas a operação usada pelo SOLRITRAFluigMod (validação do usuário administrador).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ECMColleagueServiceServicePortBinding", Namespace = "http://ws.foundation.ecm.technology.totvs.com/")]
    public class ECMColleagueServiceService : SoapHttpClientProtocol
    {
        public ECMColleagueServiceService()
        {
            this.Url = "http://localhost:8080/webdesk/ECMColleagueService";
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.foundation.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.foundation.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public colleagueDto[] getColleagueByLogin([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password)
        {
            object[] results = this.Invoke("getColleagueByLogin", new object[] { username, password });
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
    }
}
#pragma warning restore 1591
