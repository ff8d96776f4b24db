using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace GARMEREL.Con.WebService.DocumentService
{
    [Serializable]
    [GeneratedCode("wsdl", "2.0.50727.1432")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType(Namespace = "http://ws.dm.webdesk.technology.midatix.com/")]
    public class approverDto
    {
        private int approverTypeField;

        private string colleagueIdField;

        private int companyIdField;

        private int documentIdField;

        private string[] fooField;

        private int versionField;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int approverType
        {
            get { return approverTypeField; }
            set { approverTypeField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string colleagueId
        {
            get { return colleagueIdField; }
            set { colleagueIdField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int companyId
        {
            get { return companyIdField; }
            set { companyIdField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int documentId
        {
            get { return documentIdField; }
            set { documentIdField = value; }
        }

        [XmlElement("foo", Form = XmlSchemaForm.Unqualified, IsNullable = true)]
        public string[] foo
        {
            get { return fooField; }
            set { fooField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int version
        {
            get { return versionField; }
            set { versionField = value; }
        }
    }
}
