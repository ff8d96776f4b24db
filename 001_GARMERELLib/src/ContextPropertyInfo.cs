using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Textos de uma propriedade do contexto (<see cref="SOLRITRAContext"/>) mostrados na seleção do contexto:
    /// título, descrição e a mensagem dada quando a propriedade não tem opções para o usuário.
    /// Os textos podem ser nomes de recursos da Lib.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ContextPropertyInfo : Attribute
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="caption">Título da propriedade.</param>
        /// <param name="description">Descrição da propriedade.</param>
        public ContextPropertyInfo(string caption, string description)
            : this(caption, description, string.Empty)
        {
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="caption">Título da propriedade.</param>
        /// <param name="description">Descrição da propriedade.</param>
        /// <param name="noOptionsMessage">Mensagem quando não há opções; "{0}" recebe o código do usuário.</param>
        public ContextPropertyInfo(string caption, string description, string noOptionsMessage)
        {
            Caption = caption;
            Description = description;
            NoOptionsMessage = noOptionsMessage;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Título da propriedade.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Descrição da propriedade.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Mensagem quando não há opções; "{0}" recebe o código do usuário.
        /// </summary>
        public string NoOptionsMessage { get; set; }
        #endregion
    }
}
