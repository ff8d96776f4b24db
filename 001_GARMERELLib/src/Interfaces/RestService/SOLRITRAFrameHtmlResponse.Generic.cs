using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GARMEREL.Lib.Interfaces.FrameHTML;

namespace GARMEREL.Lib.Interfaces.RestService
{
    /// <summary>
    /// Resposta padrão do Frame/HTML5: mensagens, quantidade de registros e os dados.
    /// </summary>
    /// <typeparam name="T">Tipo dos dados retornados.</typeparam>
    [DataContract(Namespace = "http://www.valrelin.com/")]
    [Serializable]
    public class SOLRITRAFrameHtmlResponse<T>
    {
        public SOLRITRAFrameHtmlResponse()
        {
            Messages = new List<SOLRITRAFrameHtmlMessage>();
        }

        /// <summary>Mensagens (erros, avisos, informações) da operação.</summary>
        [DataMember(Name = "messages")]
        public List<SOLRITRAFrameHtmlMessage> Messages { get; set; }

        /// <summary>Quantidade de registros da resposta.</summary>
        [DataMember(Name = "length")]
        public int Length { get; set; }

        /// <summary>Dados da resposta.</summary>
        [DataMember(Name = "data")]
        public T Data { get; set; }
    }
}
