using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Registra uma ação no broker para uma localização (país) com um código próprio:
    /// a entrada do broker fica com o <see cref="LocaleId"/> e o <see cref="ActionId"/> informados
    /// em vez de "BRA" e do nome da classe.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class ActionLocalizationAttribute : Attribute
    {
        #region Construtor

        /// <summary>
        /// Cria o atributo.
        /// </summary>
        /// <param name="localeId">Localização da ação (ex.: "PTG").</param>
        /// <param name="actionId">Código da ação nessa localização.</param>
        public ActionLocalizationAttribute(string localeId, string actionId)
        {
            LocaleId = localeId;
            ActionId = actionId;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Localização da ação.
        /// </summary>
        public string LocaleId { get; private set; }

        /// <summary>
        /// Código da ação nessa localização.
        /// </summary>
        public string ActionId { get; private set; }

        #endregion

        #region Métodos públicos estáticos

        /// <summary>
        /// Retorna o atributo declarado na própria classe, ou null se ela não o tem.
        /// Não é herdado: a classe filha de uma ação localizada não ganha o mesmo código.
        /// </summary>
        public static ActionLocalizationAttribute GetInstanceAttribute(Type type)
        {
            return (ActionLocalizationAttribute)GetCustomAttribute(type, typeof(ActionLocalizationAttribute), false);
        }

        #endregion
    }
}
