using System;
using System.Reflection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Identifica uma classe servidora: o título com que é registrada no broker e o módulo (código do sistema) a que pertence.
    /// O título pode vir de um recurso: informe o tipo da classe de recursos e o nome da chave.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    [Serializable]
    public class SOLRITRAServerInfoAttribute : Attribute
    {
        #region Constantes

        /// <summary>
        /// Modo de instância padrão do servidor.
        /// </summary>
        public const int INSTANCEMODE_SINGLESTANDARD = 0;

        /// <summary>
        /// Uma instância do servidor por base de dados.
        /// </summary>
        public const int INSTANCEMODE_SINGLEDATABASE = 1;

        #endregion

        private readonly string _caption;

        #region Construtores

        /// <summary>
        /// Servidor sem título nem módulo: o broker usa o nome da classe.
        /// </summary>
        public SOLRITRAServerInfoAttribute()
            : this(string.Empty, null)
        {
        }

        /// <summary>
        /// Servidor com título fixo, sem módulo.
        /// </summary>
        /// <param name="caption">Título do servidor.</param>
        public SOLRITRAServerInfoAttribute(string caption)
            : this(caption, null)
        {
        }

        /// <summary>
        /// Servidor com título fixo.
        /// </summary>
        /// <param name="caption">Título do servidor.</param>
        /// <param name="module">Código do sistema (módulo) do servidor.</param>
        public SOLRITRAServerInfoAttribute(string caption, string module)
        {
            _caption = caption;
            Module = module;
        }

        /// <summary>
        /// Servidor com título lido de um recurso.
        /// </summary>
        /// <param name="resourceType">Classe de recursos que tem o título.</param>
        /// <param name="resourceName">Nome da chave do título na classe de recursos.</param>
        /// <param name="module">Código do sistema (módulo) do servidor.</param>
        public SOLRITRAServerInfoAttribute(Type resourceType, string resourceName, string module)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
            Module = module;
        }

        /// <summary>
        /// Servidor com título lido de um recurso e modo de instância.
        /// </summary>
        /// <param name="resourceType">Classe de recursos que tem o título.</param>
        /// <param name="resourceName">Nome da chave do título na classe de recursos.</param>
        /// <param name="instanceMode">Modo de instância: <see cref="INSTANCEMODE_SINGLESTANDARD"/> ou <see cref="INSTANCEMODE_SINGLEDATABASE"/>.</param>
        public SOLRITRAServerInfoAttribute(Type resourceType, string resourceName, int instanceMode)
            : this(resourceType, resourceName, (string)null)
        {
            InstanceMode = instanceMode;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Classe de recursos que tem o título, ou null se o título é fixo.
        /// </summary>
        public Type ResourceType { get; private set; }

        /// <summary>
        /// Nome da chave do título na classe de recursos.
        /// </summary>
        public string ResourceName { get; private set; }

        /// <summary>
        /// Código do sistema (módulo) do servidor.
        /// </summary>
        public string Module { get; private set; }

        /// <summary>
        /// Modo de instância do servidor.
        /// </summary>
        public int InstanceMode { get; private set; }

        /// <summary>
        /// Título do servidor: o texto do recurso, se houver classe de recursos, ou o título fixo.
        /// </summary>
        public string Caption
        {
            get { return ResourceType == null ? _caption : GetResourceString(ResourceType, ResourceName); }
        }

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Retorna o atributo da classe informada (ou herdado de uma classe base), ou null se ela não o tem.
        /// </summary>
        public static SOLRITRAServerInfoAttribute GetInstanceAttribute(Type type)
        {
            return (SOLRITRAServerInfoAttribute)GetCustomAttribute(type, typeof(SOLRITRAServerInfoAttribute), true);
        }

        /// <summary>
        /// Lê o texto de uma chave de uma classe de recursos (a propriedade estática de mesmo nome).
        /// Se a classe não tem a chave, retorna o próprio nome da chave.
        /// </summary>
        internal static string GetResourceString(Type resourceType, string resourceName)
        {
            if (string.IsNullOrEmpty(resourceName))
                return resourceName;

            PropertyInfo property = resourceType.GetProperty(resourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            return property == null ? resourceName : Convert.ToString(property.GetValue(null, null));
        }

        #endregion
    }
}
