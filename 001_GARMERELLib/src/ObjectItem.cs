using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace GARMEREL.Lib
{
    /// <summary>Classe usada como base por todos os objetos que podem ser carregados a partir de um <see cref="DataTable"/></summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class ObjectItem
    {
        private String _internalId;

        /// <summary>Evento executado ao atribuir um <see cref="DataRow"/> para este objeto.</summary>
        /// <param name="sender">Objeto <see cref="DataObjects"/> executando o evento.</param>
        /// <param name="e">Argumentos (<see cref="ConvertMemberEventArgs"/>) do evento.</param>
        public virtual void Format(Object sender, ConvertMemberEventArgs e)
        {
        }//Format

        /// <summary>Evento executado para formatar um valor ao atribuir este objeto para um <see cref="DataRow"/></summary>
        /// <param name="sender">Objeto <see cref="DataObjects"/> executando o evento.</param>
        /// <param name="e">Argumentos (<see cref="ConvertMemberEventArgs"/>) do evento.</param>
        public virtual void Parse(Object sender, ConvertMemberEventArgs e)
        {
        }//Parse

        [Column(Name = "InternalId")]
        [Browsable(false)]
        [DataMember]
        [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public string InternalId
        {
            get { return _internalId; }
            set { _internalId = value; }
        }//InternalId
    }//ObjectItem
}//RM.Lib
