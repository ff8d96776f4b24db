using System;

namespace GARMEREL.Lib.CustomAttributes
{
    /// <summary>
    /// Informa, na interface de um servidor, o nome da classe concreta que a implementa.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
    public class ConcreteClassNameAtributeAttribute : Attribute
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="concreteClassName">Nome da classe que implementa a interface.</param>
        public ConcreteClassNameAtributeAttribute(string concreteClassName)
        {
            ConcreteClassName = concreteClassName;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Nome da classe que implementa a interface.
        /// </summary>
        public string ConcreteClassName { get; private set; }
        #endregion
    }
}
