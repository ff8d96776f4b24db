using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Token de requisição OAuth 1.0 devolvido por IRMSLoginServer.GetRequestToken: o usuário o autoriza e troca por um token de acesso.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRARequestToken
    {
        /// <summary>
        /// Token.
        /// </summary>
        [DataMember]
        public string Token { get; set; }

        /// <summary>
        /// Segredo do token.
        /// </summary>
        [DataMember]
        public string TokenSecret { get; set; }
    }
}
