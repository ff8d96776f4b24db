using System.Collections.Generic;

namespace GARMEREL.Lib.Server.Tokens
{
    /// <summary>
    /// Dados do broker compartilhados pelos serviços web do host.
    /// </summary>
    internal static class SOLRITRABrokerServer
    {
        /// <summary>
        /// Usuários já validados por login e senha nos serviços web (nome do usuário → senha).
        /// Quem o usa deve travá-lo (lock).
        /// </summary>
        internal static readonly Dictionary<string, string> RegisteredUsers = new Dictionary<string, string>();
    }
}
