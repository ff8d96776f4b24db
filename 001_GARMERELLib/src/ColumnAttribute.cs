using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Liga um membro de um <see cref="ObjectItem"/> a uma coluna da tabela (ver <see cref="DataObjects"/>).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class ColumnAttribute : Attribute
    {
        #region Propriedades
        /// <summary>
        /// Nome da coluna. Vazio: o nome do membro.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Valores gravados na coluna para um membro booleano, no formato "verdadeiro;falso". Vazio: "T;F".
        /// </summary>
        public string BoolValues { get; set; }

        /// <summary>
        /// Permite que um membro string fique nulo quando a coluna é nula. Senão, recebe string vazia.
        /// </summary>
        public bool AllowStringNull { get; set; }
        #endregion
    }
}
