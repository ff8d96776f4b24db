using System;

namespace GARMEREL.Lib.Api.CustomAttributes
{
    /// <summary>
    /// Nome com que a propriedade aparece na API (nos filtros da <see cref="SOLRITRAApiQuery"/>), quando difere do nome da propriedade.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class ApiPropertyNameAttribute : Attribute
    {
        #region Construtores
        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="name">Nome da propriedade na API.</param>
        public ApiPropertyNameAttribute(string name)
        {
            Name = name;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Nome da propriedade na API.
        /// </summary>
        public string Name { get; private set; }
        #endregion
    }
}
