using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Define como uma propriedade aparece quando o objeto é exposto pela API.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ApiPropertyVisibilityAttribute : Attribute
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="hidden">A propriedade não aparece na API.</param>
        /// <param name="readOnly">A propriedade aparece na API apenas para leitura.</param>
        public ApiPropertyVisibilityAttribute(bool hidden, bool readOnly)
        {
            Hidden = hidden;
            ReadOnly = readOnly;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// A propriedade não aparece na API.
        /// </summary>
        public bool Hidden { get; private set; }

        /// <summary>
        /// A propriedade aparece na API apenas para leitura.
        /// </summary>
        public bool ReadOnly { get; private set; }
        #endregion
    }
}
