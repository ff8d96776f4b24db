#pragma warning disable 1591
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARMEREL.Lib.Server.ECMDatasetService
{
    /// <summary>
    /// Cliente SOAP do serviço ECMDatasetService do Fluig (webdesk/ECMDatasetService), gerado a partir do
    /// WSDL do Fluig; contém apenas a operação usada pelo SOLRITRAFluigServer (consulta de dataset).
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ECMDatasetServiceServicePortBinding", Namespace = "http://ws.dataservice.ecm.technology.totvs.com/")]
    public class ECMDatasetServiceService : SoapHttpClientProtocol
    {
        public ECMDatasetServiceService()
        {
            this.Url = "http://localhost:8080/webdesk/ECMDatasetService";
        }

        [SoapRpcMethod("", RequestNamespace = "http://ws.dataservice.ecm.technology.totvs.com/", ResponseNamespace = "http://ws.dataservice.ecm.technology.totvs.com/", Use = SoapBindingUse.Literal)]
        [return: XmlElement("dataset", Form = XmlSchemaForm.Unqualified)]
        public datasetDto getDataset([XmlElement(Form = XmlSchemaForm.Unqualified)] int companyId, [XmlElement(Form = XmlSchemaForm.Unqualified)] string username, [XmlElement(Form = XmlSchemaForm.Unqualified)] string password, [XmlElement(Form = XmlSchemaForm.Unqualified)] string name, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] string[] fields, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] searchConstraintDto[] constraints, [XmlArray(Form = XmlSchemaForm.Unqualified)] [XmlArrayItem("item", Form = XmlSchemaForm.Unqualified, IsNullable = false)] string[] order)
        {
            object[] results = this.Invoke("getDataset", new object[] { companyId, username, password, name, fields, constraints, order });
            return ((datasetDto)(results[0]));
        }
    }

    /// <summary>
    /// Restrição (filtro) de uma consulta de dataset do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dataservice.ecm.technology.totvs.com/")]
    public class searchConstraintDto
    {
        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string contraintType { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string fieldName { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string finalValue { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string initialValue { get; set; }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool likeSearch { get; set; }
    }

    /// <summary>
    /// Resultado de uma consulta de dataset do Fluig: colunas e linhas.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dataservice.ecm.technology.totvs.com/")]
    public class datasetDto
    {
        [XmlElement("columns", Form = XmlSchemaForm.Unqualified)]
        public string[] columns { get; set; }

        [XmlElement("values", Form = XmlSchemaForm.Unqualified)]
        public valuesDto[] values { get; set; }
    }

    /// <summary>
    /// Linha do resultado de um dataset do Fluig.
    /// </summary>
    [Serializable]
    [System.CodeDom.Compiler.GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dataservice.ecm.technology.totvs.com/")]
    public class valuesDto
    {
        [XmlElement("value", Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public object[] value { get; set; }
    }
}
#pragma warning restore 1591
