using System;
using System.Collections.Generic;

namespace GARMEREL.Lib.Server.FieldLevelSecurity
{
    /// <summary>
    /// Módulo da segurança por campo: as permissões de consulta e alteração dos campos (tabela e coluna)
    /// definidas nos perfis do usuário.
    /// </summary>
    public interface IRMSFieldLevelSecurityModule : IRMSModule, IDisposable
    {
        /// <summary>
        /// Retorna as restrições de campo dos perfis do usuário, na coligada do contexto, que atendem ao filtro.
        /// </summary>
        /// <param name="codUsuario">Código do usuário.</param>
        /// <param name="predicate">Filtro das restrições (ex.: só as tabelas de um DTO).</param>
        IEnumerable<FieldLevelSecurityInfo> GetPermisUsuario(string codUsuario, Func<FieldLevelSecurityInfo, bool> predicate);
    }
}
