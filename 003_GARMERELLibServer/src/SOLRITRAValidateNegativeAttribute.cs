using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Marca a propriedade de uma classe de parâmetros que não pode ser negativa
    /// (ver <see cref="SOLRITRAParamsServer.ValidateNegative"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class SOLRITRAValidateNegativeAttribute : Attribute
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="displayName">Nome do campo na mensagem de validação.</param>
        public SOLRITRAValidateNegativeAttribute(string displayName)
        {
            DisplayName = displayName;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Nome do campo na mensagem de validação.
        /// </summary>
        public string DisplayName { get; private set; }
        #endregion
    }
}
