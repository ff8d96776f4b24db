using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Indica se o objeto pode rodar também no host cliente. O broker só o registra assim
    /// (BrokerItem.HostClientEnabled) quando o objeto é de um dos módulos que o permitem.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class HostClientEnabledAttribute : Attribute
    {
        #region Construtor

        /// <summary>
        /// Cria o atributo.
        /// </summary>
        /// <param name="enabled">true: o objeto pode rodar no host cliente.</param>
        public HostClientEnabledAttribute(bool enabled = true)
        {
            Enabled = enabled;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// true: o objeto pode rodar no host cliente.
        /// </summary>
        public bool Enabled { get; private set; }

        #endregion

        #region Métodos públicos estáticos

        /// <summary>
        /// Retorna o atributo da classe informada (ou herdado de uma classe base), ou null se ela não o tem.
        /// </summary>
        public static HostClientEnabledAttribute GetInstanceAttribute(Type type)
        {
            return (HostClientEnabledAttribute)GetCustomAttribute(type, typeof(HostClientEnabledAttribute), true);
        }

        #endregion
    }
}
