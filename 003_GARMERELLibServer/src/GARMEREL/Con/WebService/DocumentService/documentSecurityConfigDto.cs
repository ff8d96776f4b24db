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
    public class documentSecurityConfigDto
    {
        private int attributionTypeField;

        private bool attributionTypeFieldSpecified;

        private string attributionValueField;

        private int companyIdField;

        private int documentIdField;

        private string[] fooField;

        private bool permissionField;

        private bool permissionFieldSpecified;

        private int securityLevelField;

        private bool securityLevelFieldSpecified;

        private bool securityVersionField;

        private bool securityVersionFieldSpecified;

        private int sequenceField;

        private bool showContentField;

        private bool showContentFieldSpecified;

        private int versionField;

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int attributionType
        {
            get { return attributionTypeField; }
            set { attributionTypeField = value; }
        }

        [XmlIgnore]
        public bool attributionTypeSpecified
        {
            get { return attributionTypeFieldSpecified; }
            set { attributionTypeFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public string attributionValue
        {
            get { return attributionValueField; }
            set { attributionValueField = value; }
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
        public bool permission
        {
            get { return permissionField; }
            set { permissionField = value; }
        }

        [XmlIgnore]
        public bool permissionSpecified
        {
            get { return permissionFieldSpecified; }
            set { permissionFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int securityLevel
        {
            get { return securityLevelField; }
            set { securityLevelField = value; }
        }

        [XmlIgnore]
        public bool securityLevelSpecified
        {
            get { return securityLevelFieldSpecified; }
            set { securityLevelFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool securityVersion
        {
            get { return securityVersionField; }
            set { securityVersionField = value; }
        }

        [XmlIgnore]
        public bool securityVersionSpecified
        {
            get { return securityVersionFieldSpecified; }
            set { securityVersionFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int sequence
        {
            get { return sequenceField; }
            set { sequenceField = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public bool showContent
        {
            get { return showContentField; }
            set { showContentField = value; }
        }

        [XmlIgnore]
        public bool showContentSpecified
        {
            get { return showContentFieldSpecified; }
            set { showContentFieldSpecified = value; }
        }

        [XmlElement(Form = XmlSchemaForm.Unqualified)]
        public int version
        {
            get { return versionField; }
            set { versionField = value; }
        }
    }
}
