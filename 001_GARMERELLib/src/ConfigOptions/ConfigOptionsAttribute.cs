using System;

namespace GARMEREL.Lib.ConfigOptions
{
    /// <summary>
    /// Descreve uma opção de configuração (item de <see cref="RMSCONFIGOPTIONSENUM"/>):
    /// descrição, tipo do valor, valor padrão, lado em que é usada e, se houver, os valores aceitos.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ConfigOptionsAttribute : Attribute
    {
        #region Construtores

        /// <summary>
        /// Construtor vazio: os dados são informados pelas propriedades.
        /// </summary>
        public ConfigOptionsAttribute()
        {
        }

        /// <summary>
        /// Construtor completo.
        /// </summary>
        /// <param name="descricao">Descrição da configuração</param>
        /// <param name="type">Tipo do valor da configuração</param>
        /// <param name="defaultValue">Valor usado quando a configuração não é informada</param>
        /// <param name="side">Lado (cliente, servidor...) em que a configuração é usada</param>
        public ConfigOptionsAttribute(string descricao, ConfigOptionsType type, string defaultValue, SideOptions side)
        {
            Descricao = descricao;
            Type = type;
            DefaultValue = defaultValue;
            Side = side;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Descrição da configuração.
        /// </summary>
        public string Descricao { get; set; }

        /// <summary>
        /// Tipo do valor da configuração.
        /// </summary>
        public ConfigOptionsType Type { get; set; }

        /// <summary>
        /// Valor usado quando a configuração não é informada.
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Lado em que a configuração é usada.
        /// </summary>
        public SideOptions Side { get; set; }

        /// <summary>
        /// Valores aceitos (configurações do tipo <see cref="ConfigOptionsType.SpecifiedValues"/>).
        /// </summary>
        public string[] Values { get; set; }

        #endregion
    }
}
