using System.Collections.Generic;
using GARMEREL.Lib.Data.ORM.Utils;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Interface básica para implementação de segurança por escopo.
    /// </summary>
    public interface IRMSContextSecurity
    {
        /// <summary>
        /// Condição WHERE padrão para implementação de segurança por escopo.
        /// </summary>
        List<ContextWhereClauseDelegate> ContextFilter { get;}

        /// <summary>
        /// Validadores de contexto.
        /// </summary>
        List<HasContextAuthorizationDelegate> ContextAuthorizationValidators { get; }

        /// <summary>
        /// Efetua a checagem de autorização de acesso por escopo.
        /// </summary>
        /// <param name="obj">DTO usado na chamada ao REST API</param>
        /// <param name="executeID">ExecutionId da chamada ao REST API</param>
        /// <returns></returns>
        bool CheckContextAuthorization(GARMEREL.Lib.Api.SOLRITRABaseDTO obj, int? executeID = null);

    }
}
