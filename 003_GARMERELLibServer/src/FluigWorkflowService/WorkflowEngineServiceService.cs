#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARMEREL.Lib.Server.FluigWorkflowService
{
    /// <summary>
    /// Cliente SOAP do serviço WorkflowEngineService do Fluig (webdesk/WorkflowEngineService), gerado a partir do
    /// WSDL do Fluig; contém apenas as operações usadas pelo SOLRITRAFluigMod.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "WorkflowEngineServicePortBinding", Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class WorkflowEngineServiceService : SoapHttpClientProtocol
    {
        public WorkflowEngineServiceService()
        {
            this.Url = "http://localhost:8080/webdesk/WorkflowEngineService";
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("States", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public int?[] getAllActiveStates([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId)
        {
            object[] results = this.Invoke("getAllActiveStates", new object[] { username, password, companyId, userId, processInstanceId });
            return ((int?[])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("CardData", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", typeof(string[]), Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, NestingLevel = 1)]
        public string[][] getInstanceCardData([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId)
        {
            object[] results = this.Invoke("getInstanceCardData", new object[] { username, password, companyId, userId, processInstanceId });
            return ((string[][])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("Histories", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public processHistoryDto[] getHistories([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId)
        {
            object[] results = this.Invoke("getHistories", new object[] { username, password, companyId, userId, processInstanceId });
            return ((processHistoryDto[])(results[0]));
        }
    }

    /// <summary>
    /// Movimento do histórico de uma solicitação do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class processHistoryDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool active { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public long companyId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int conversionSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool isReturn { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string labelActivity { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string labelLink { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public System.DateTime movementDate { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string movementHour { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int movementSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int previousMovementSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int processInstanceId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int stateSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int subProcessId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int threadSequence { get; set; }

        [XmlElement("tasks", Form = XmlSchemaForm.Unqualified)]
        public processTaskDto[] tasks { get; set; }
    }

    /// <summary>
    /// Tarefa de um movimento do histórico de uma solicitação do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class processTaskDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool active { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool canCurrentUserTakeTask { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string choosedColleagueId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int choosedSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string colleagueId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string colleagueName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public long companyId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string completeColleagueId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int completeType { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string deadlineText { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string historCompleteColleague { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string historTaskObservation { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int movementSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int processInstanceId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int status { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int statusConsult { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public System.DateTime taskCompletionDate { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int taskCompletionHour { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string taskObservation { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool taskSigned { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int transferredSequence { get; set; }
    }
}
#pragma warning restore 1591
