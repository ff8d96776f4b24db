using System;
using System.Runtime.Serialization;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Token de acesso OAuth 1.0 devolvido por IRMSLoginServer.GetAccessToken: autentica o usuário em ExecuteWebWithToken.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAAccessToken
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
