using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>Interligação de Lista com Pai</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [DataContract]
    public class ParentAttribute : Attribute
    {
        private String _parentMember = null;

        public ParentAttribute(String parentMember)
        {
            _parentMember = parentMember;
        }

        /// <summary>Nome do Membro da Classe que chama essa lista</summary>
        [DataMember]
        public String ParentMember
        {
            get { return _parentMember; }
        }
    }
}
