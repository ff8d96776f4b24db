using System;
using GARMEREL.Lib.Server;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Segurança de uma classe servidora: o título com que aparece nas permissões, o módulo (código do sistema),
    /// o alcance da permissão e o identificador de segurança (SecurityId) que o usuário precisa ter.
    /// O título pode vir de um recurso: informe o tipo da classe de recursos e o nome da chave.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    [Serializable]
    public class SOLRITRAServerSecurityInfoAttribute : Attribute
    {
        private readonly string _caption;

        #region Construtores

        /// <summary>
        /// Servidor sem título, módulo nem identificador de segurança.
        /// </summary>
        public SOLRITRAServerSecurityInfoAttribute()
            : this(string.Empty, null, 0)
        {
        }

        /// <summary>
        /// Servidor com título fixo, sem módulo nem identificador de segurança.
        /// </summary>
        /// <param name="caption">Título do servidor.</param>
        public SOLRITRAServerSecurityInfoAttribute(string caption)
            : this(caption, null, 0)
        {
        }

        /// <summary>
        /// Servidor com título fixo.
        /// </summary>
        /// <param name="caption">Título do servidor.</param>
        /// <param name="module">Código do sistema (módulo) do servidor.</param>
        /// <param name="securityId">Identificador de segurança.</param>
        public SOLRITRAServerSecurityInfoAttribute(string caption, string module, int securityId)
        {
            _caption = caption;
            Module = module;
            SecurityId = securityId;
        }

        /// <summary>
        /// Servidor com título lido de um recurso, sem identificador de segurança.
        /// </summary>
        /// <param name="resourceType">Classe de recursos que tem o título.</param>
        /// <param name="resourceName">Nome da chave do título na classe de recursos.</param>
        /// <param name="module">Código do sistema (módulo) do servidor.</param>
        public SOLRITRAServerSecurityInfoAttribute(Type resourceType, string resourceName, string module)
            : this(resourceType, resourceName, module, 0)
        {
        }

        /// <summary>
        /// Servidor com título lido de um recurso.
        /// </summary>
        /// <param name="resourceType">Classe de recursos que tem o título.</param>
        /// <param name="resourceName">Nome da chave do título na classe de recursos.</param>
        /// <param name="module">Código do sistema (módulo) do servidor.</param>
        /// <param name="securityId">Identificador de segurança.</param>
        public SOLRITRAServerSecurityInfoAttribute(Type resourceType, string resourceName, string module, int securityId)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
            Module = module;
            SecurityId = securityId;
        }

        /// <summary>
        /// Servidor com título lido de um recurso e permissão de alcance informado, sem módulo.
        /// </summary>
        /// <param name="resourceType">Classe de recursos que tem o título.</param>
        /// <param name="resourceName">Nome da chave do título na classe de recursos.</param>
        /// <param name="securityType">Alcance da permissão.</param>
        /// <param name="securityId">Identificador de segurança.</param>
        public SOLRITRAServerSecurityInfoAttribute(Type resourceType, string resourceName, SOLRITRASecurityType securityType, int securityId)
            : this(resourceType, resourceName, (string)null, securityId)
        {
            SecurityType = securityType;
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
        /// Alcance da permissão.
        /// </summary>
        public SOLRITRASecurityType SecurityType { get; private set; }

        /// <summary>
        /// Identificador de segurança que o usuário precisa ter.
        /// </summary>
        public int SecurityId { get; private set; }

        /// <summary>
        /// Título do servidor: o texto do recurso, se houver classe de recursos, ou o título fixo.
        /// </summary>
        public string Caption
        {
            get { return ResourceType == null ? _caption : SOLRITRAServerInfoAttribute.GetResourceString(ResourceType, ResourceName); }
        }

        #endregion
    }
}
