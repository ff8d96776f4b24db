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
    /// WSDL do Fluig; contém apenas as operações usadas pelo SOLRITRAFluigMod e pelo SOLRITRAFluigServer.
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

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public processDefinitionDto[] getAvailableProcess([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId)
        {
            object[] results = this.Invoke("getAvailableProcess", new object[] { username, password, companyId, userId });
            return ((processDefinitionDto[])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        public processStateDto[] getAvailableStatesDetail([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string processId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int threadSequence)
        {
            object[] results = this.Invoke("getAvailableStatesDetail", new object[] { username, password, companyId, processId, processInstanceId, threadSequence });
            return ((processStateDto[])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", typeof(string[]), Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, NestingLevel = 1)]
        public string[][] startProcess([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string processId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int choosedState, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] string[] colleagueIds, [XmlElement(Form = XmlSchemaForm.Unqualified)] string comments, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] bool completeTask, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] processAttachmentDto[] attachments, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", typeof(string[]), Form = XmlSchemaForm.Unqualified, IsNullable = false)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, NestingLevel = 1)] string[][] cardData, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] processTaskAppointmentDto[] appointment, [XmlElement(Form = XmlSchemaForm.Unqualified)] bool managerMode)
        {
            object[] results = this.Invoke("startProcess", new object[] { username, password, companyId, processId, choosedState, colleagueIds, comments, userId, completeTask, attachments, cardData, appointment, managerMode });
            return ((string[][])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string[] simpleStartProcess([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string processId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string comments, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] processAttachmentDto[] attachments, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", typeof(string[]), Form = XmlSchemaForm.Unqualified, IsNullable = false)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, NestingLevel = 1)] string[][] cardData)
        {
            object[] results = this.Invoke("simpleStartProcess", new object[] { username, password, companyId, processId, comments, attachments, cardData });
            return ((string[])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlArray("result", Form = XmlSchemaForm.Unqualified)]
        [return: XmlArrayItem("item", typeof(string[]), Form = XmlSchemaForm.Unqualified, IsNullable = false)]
        [return: XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, NestingLevel = 1)]
        public string[][] saveAndSendTask([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int choosedState, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] string[] colleagueIds, [XmlElement(Form = XmlSchemaForm.Unqualified)] string comments, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] bool completeTask, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] processAttachmentDto[] attachments, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", typeof(string[]), Form = XmlSchemaForm.Unqualified, IsNullable = false)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, NestingLevel = 1)] string[][] cardData, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] processTaskAppointmentDto[] appointment, [XmlElement(Form = XmlSchemaForm.Unqualified)] bool managerMode, [XmlElement(Form = XmlSchemaForm.Unqualified)] int threadSequence)
        {
            object[] results = this.Invoke("saveAndSendTask", new object[] { username, password, companyId, processInstanceId, choosedState, colleagueIds, comments, userId, completeTask, attachments, cardData, appointment, managerMode, threadSequence });
            return ((string[][])(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlElement("result", Form = XmlSchemaForm.Unqualified)]
        public string cancelInstance([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string cancelText)
        {
            object[] results = this.Invoke("cancelInstance", new object[] { username, password, companyId, processInstanceId, userId, cancelText });
            return ((string)(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlElement("result", Form = XmlSchemaForm.Unqualified)]
        public string takeProcessTask([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string userId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int processInstanceId, [XmlElement(Form = XmlSchemaForm.Unqualified)] int threadSequence)
        {
            object[] results = this.Invoke("takeProcessTask", new object[] { username, password, companyId, userId, processInstanceId, threadSequence });
            return ((string)(results[0]));
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.workflow.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.workflow.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlElement("result", Form = XmlSchemaForm.Unqualified)]
        public string exportProcess([XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string processId)
        {
            object[] results = this.Invoke("exportProcess", new object[] { username, password, companyId, processId });
            return ((string)(results[0]));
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

    /// <summary>
    /// Processo (definição) disponível para o usuário no Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class processDefinitionDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string processId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string processDescription { get; set; }
    }

    /// <summary>
    /// Estado (atividade) de um processo do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class processStateDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public long companyId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string processId { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int sequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int version { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string stateName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string stateDescription { get; set; }
    }

    /// <summary>
    /// Anexo de uma solicitação do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class processAttachmentDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string fileName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string description { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool newAttach { get; set; }

        [XmlElement("attachments", Form = XmlSchemaForm.Unqualified)]
        public attachment[] attachments { get; set; }
    }

    /// <summary>
    /// Arquivo de um anexo do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class attachment
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string fileName { get; set; }

        [XmlElement("filecontent", Form = XmlSchemaForm.Unqualified)]
        public byte[] filecontent { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool principal { get; set; }
    }

    /// <summary>
    /// Apontamento de horas de uma tarefa do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.workflow.ecm.technology.totvs.com/")]
    public class processTaskAppointmentDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public System.DateTime appointmentDate { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int appointmentSeconds { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int appointmentSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string colleagueName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int movementSequence { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int transferenceSequence { get; set; }
    }
}
#pragma warning restore 1591
