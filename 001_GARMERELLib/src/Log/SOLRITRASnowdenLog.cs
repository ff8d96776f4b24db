using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Log
{
    /// <summary>
    /// Registro do log crítico (Snowden): onde, quem, o quê e quando.
    /// <see cref="SOLRITRASnowden.Write(string, string, string)"/> grava um por linha, em JSON, nos arquivos
    /// "CriticalLog/CriticalLog_aaaaMMdd.log" da pasta de log.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = SOLRITRAConstants.SOLRITRANamespace)]
    public class SOLRITRASnowdenLog
    {
        /// <summary>
        /// Nome da máquina onde ocorreu o erro.
        /// </summary>
        [DataMember]
        public string HostName { get; set; }

        /// <summary>
        /// Aplicação em que o erro ocorreu.
        /// </summary>
        [DataMember]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Usuário.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Mensagem do erro.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Rastreamento da pilha.
        /// </summary>
        [DataMember]
        public string StackTrace { get; set; }

        /// <summary>
        /// Dados no momento do erro (SQL, detalhes da exceção...).
        /// </summary>
        [DataMember]
        public string Dados { get; set; }

        /// <summary>
        /// Data e hora do erro.
        /// </summary>
        [DataMember]
        public DateTime Date { get; set; }

        [DataMember]
        public LogTypes LogType { get; set; }
    }
}
