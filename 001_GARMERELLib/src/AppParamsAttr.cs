using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Liga uma propriedade de uma classe de parâmetros (<see cref="SOLRITRAApplicationParamsBase"/>) a uma célula
    /// da tabela de parâmetros: a coluna de valor da linha cuja coluna chave tem o valor <see cref="rowId"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public class AppParamsAttr : Attribute
    {
        #region Construtores
        /// <summary>
        /// Parâmetro numa tabela de uma linha só: a propriedade é a coluna informada.
        /// </summary>
        /// <param name="valueColumnName">Coluna com o valor do parâmetro.</param>
        public AppParamsAttr(string valueColumnName)
            : this(string.Empty, string.Empty, valueColumnName)
        {
        }

        /// <summary>
        /// Parâmetro numa tabela de uma linha por parâmetro.
        /// </summary>
        /// <param name="keyColumnName">Coluna que identifica a linha do parâmetro.</param>
        /// <param name="rowId">Valor da coluna chave na linha do parâmetro.</param>
        /// <param name="valueColumnName">Coluna com o valor do parâmetro.</param>
        public AppParamsAttr(string keyColumnName, string rowId, string valueColumnName)
        {
            KeyColumnName = keyColumnName;
            this.rowId = rowId;
            ValueColumnName = valueColumnName;
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Coluna que identifica a linha do parâmetro. Vazia: a tabela tem uma linha só.
        /// </summary>
        public string KeyColumnName { get; private set; }

        /// <summary>
        /// Valor da coluna chave na linha do parâmetro.
        /// </summary>
        public string rowId { get; private set; }

        /// <summary>
        /// Coluna com o valor do parâmetro.
        /// </summary>
        public string ValueColumnName { get; private set; }
        #endregion
    }
}
