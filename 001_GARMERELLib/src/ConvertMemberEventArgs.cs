using System;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Argumentos dos eventos <see cref="ObjectItem.Format"/> e <see cref="ObjectItem.Parse"/>:
    /// permitem trocar o valor convertido entre um membro do objeto e a coluna do <see cref="System.Data.DataRow"/>.
    /// </summary>
    public class ConvertMemberEventArgs : EventArgs
    {
        #region Construtor

        /// <summary>Cria os argumentos da conversão.</summary>
        /// <param name="desiredType">Tipo de destino do valor.</param>
        /// <param name="member">Membro do objeto que está sendo convertido.</param>
        /// <param name="item">Objeto dono do membro.</param>
        /// <param name="value">Valor a converter.</param>
        public ConvertMemberEventArgs(Type desiredType, MemberInfo member, ObjectItem item, Object value)
        {
            DesiredType = desiredType;
            Member = member;
            Item = item;
            Value = value;
        }

        #endregion

        #region Propriedades

        /// <summary>Tipo de destino do valor.</summary>
        public Type DesiredType { get; private set; }

        /// <summary>Membro do objeto que está sendo convertido.</summary>
        public MemberInfo Member { get; private set; }

        /// <summary>Objeto dono do membro.</summary>
        public ObjectItem Item { get; private set; }

        /// <summary>Valor; pode ser alterado pelo evento.</summary>
        public Object Value { get; set; }

        #endregion
    }
}
