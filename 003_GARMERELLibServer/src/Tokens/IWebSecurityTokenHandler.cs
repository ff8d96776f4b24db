using System;
using System.Security.Claims;

namespace GARMEREL.Lib.Server.Tokens
{
    /// <summary>
    /// Valida o token de uma requisição web e retorna o usuário autenticado.
    /// </summary>
    public interface IWebSecurityTokenHandler
    {
        /// <summary>
        /// Retorna o principal do token, ou null se a requisição não está autenticada.
        /// </summary>
        ClaimsPrincipal ValidateWebToken(String token);
    }
}
