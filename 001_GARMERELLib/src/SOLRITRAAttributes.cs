namespace GARMEREL.Lib
{
    using System;
    using System.Runtime.Serialization;


    /// <summary>
    /// Classe para delimitar aquelas classes que não devem ser carregadas em Web Services
    /// Aplicado por exemplo em SOLRITRAModuleSOAP onde os servlets são privativos da aplicação Windows
    /// </summary>
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [Serializable]
    public class SOLRITRADisableWebServiceAttribute : Attribute
    {
        /// <summary>
        /// Construtor. No escopo implementado o atributo fica sendo True
        /// </summary>
        public SOLRITRADisableWebServiceAttribute() { }

        /// <summary>
        /// Retorna uma mensagem se esta extensão for delimitada
        /// </summary>
        public string Message { get; set; }
    }


    /// <summary>
    /// Classe para delimitar aquelas classes que podem ser carregadas em Web Services com filtro de segurança
    /// </summary>
    [DataContract]
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    [Serializable]
    public class SOLRITRASecurityFilterAttribute : Attribute
    {
        /// <summary>
        /// Construtor.
        /// </summary>
        public SOLRITRASecurityFilterAttribute()
        {
            CheckPermission = false;
        }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="module">Nome do Módulo a ser verificado</param>
        /// <param name="securityId">SecurityID a ser verificado</param>
        /// <param name="executeID">ExecuteID a ser verificado</param>
        public SOLRITRASecurityFilterAttribute(string module, int securityId, int executeID = 0)
        {
            CheckPermission = true;
            Module = module;
            SecurityId = securityId;
            ExecuteId = executeID;
        }

        /// <summary>
        /// Construtor
        /// </summary>
        /// <param name="module">Nome do Módulo a ser verificado</param>   
        /// <param name="checkCompanyContext">Se for informado true será realizado a validação do contexto da empresa..</param>
        /// <param name="securityId">SecurityID a ser verificado</param>
        /// <param name="executeID">ExecuteID a ser verificado</param>
        public SOLRITRASecurityFilterAttribute(string module, bool checkCompanyContext, int securityId = 0, int executeID = 0)
        {
            CheckPermission = true;
            CompanyContext = checkCompanyContext;
            Module = module;
            SecurityId = securityId;
            ExecuteId = executeID;
        }

        /// <summary>
        /// Se deverá ser ou não verificado permissão com este filtro.
        /// </summary>
        [DataMember]
        public bool CheckPermission { get; private set; }

        /// <summary>
        /// Nome do Módulo a ser verificado.
        /// </summary>
        [DataMember]
        public String Module { get; private set; }

        /// <summary>
        /// SecurityID a ser verificado
        /// </summary>
        [DataMember]
        public int SecurityId { get; private set; }

        /// <summary>
        /// ExecuteID a ser verificado
        /// </summary>
        [DataMember]
        public int ExecuteId { get; private set; }

        /// <summary>
        /// Caso o módulo seja CompanyContext e esta propriedade a informado como true a validação do contexto irá ser realizada
        /// </summary>
        [DataMember]
        public bool CompanyContext { get; private set; }
    }


}
