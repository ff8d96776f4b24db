using System;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Informações de uma action: título, módulo (código do sistema), publicação e código de segurança.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    [Serializable]
    public class ActionInfoAttribute : Attribute
    {
        #region Propriedades

        /// <summary>
        /// Título da action.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Código do sistema (módulo) da action.
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// Indica se a action é publicada.
        /// </summary>
        public bool Publish { get; set; }

        /// <summary>
        /// Código de segurança (TAGMENU) da action.
        /// </summary>
        public int SecurityId { get; set; }

        #endregion

        #region Métodos estáticos

        /// <summary>
        /// Retorna o atributo da classe da action, ou null se ela não tem.
        /// </summary>
        public static ActionInfoAttribute GetInstanceAttribute(Type type)
        {
            if (type == null)
                return null;
            return (ActionInfoAttribute)GetCustomAttribute(type, typeof(ActionInfoAttribute), true);
        }

        /// <summary>
        /// Retorna o atributo da action registrada no broker com o identificador informado.
        /// </summary>
        public static ActionInfoAttribute GetInstanceAttribute(string actionId)
        {
            return GetInstanceAttribute(SOLRITRABroker.GetObjectType(actionId));
        }

        #endregion
    }
}
