using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.DataProtection.Server
{
    /// <summary>
    /// Dados do log de visualização de um campo protegido (LGPD): quem consultou, de onde e por qual rotina.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com.br/RM/")]
    public class DataProtectionReadLogDTO
    {
        /// <summary>
        /// Usuário que consultou o campo.
        /// </summary>
        [DataMember]
        public string Username { get; set; }

        /// <summary>
        /// Nome da estação.
        /// </summary>
        [DataMember]
        public string Hostname { get; set; }

        /// <summary>
        /// IP da estação.
        /// </summary>
        [DataMember]
        public string MachineIp { get; set; }

        /// <summary>
        /// Rotina (relatório, consulta…) que exibiu o campo.
        /// </summary>
        [DataMember]
        public string Routine { get; set; }
    }
}
