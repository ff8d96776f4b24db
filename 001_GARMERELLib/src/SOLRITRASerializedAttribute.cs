using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca as propriedades que entram na forma texto do objeto (<see cref="SOLRITRAUtils.ObjectToString"/>
    /// e <see cref="SOLRITRAUtils.StringToObject"/>), como as do SOLRITRAContext e do CorporePrincipal.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class SOLRITRASerializedAttribute : Attribute
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="serialized">Indica se a propriedade é serializada.</param>
        public SOLRITRASerializedAttribute(bool serialized)
        {
            Serialized = serialized;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Indica se a propriedade é serializada.
        /// </summary>
        public bool Serialized { get; private set; }
        #endregion
    }
}
