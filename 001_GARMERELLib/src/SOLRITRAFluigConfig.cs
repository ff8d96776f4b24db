using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Security;

namespace GARMEREL.Lib
{
    /// <summary>
    ///     Informações de acesso ao fluig Connect
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    public class SOLRITRAFluigConfig
    {
        public SOLRITRAFluigConfig()
        {
            FluigServerAddress             = null;  
            FluigCompanyId                 = -1;      
            FluigAdmUserName               = null;  
            FluigAdmUserPassword           = null;
        }

        /// <summary>
        ///     Endereço do servidor do fluig connect
        /// </summary>
        [DataMember]
        public string FluigServerAddress { get; set; }

        /// <summary>
        ///     Id da empresa do fluig
        /// </summary>
        [DataMember]
        [DefaultValue(-1)]
        public int FluigCompanyId { get; set; }

        /// <summary>
        ///     Usuario do administrador do fluig com acesso as fichas
        /// </summary>
        [DataMember]
        public string FluigAdmUserName { get; set; }

        /// <summary>
        ///     Senha do usuario do administrador do fluig com acesso as fichas
        /// </summary>
        [DataMember]
        public string FluigAdmUserPassword { get; set; }

    }
}
