using System.Collections.Generic;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server.FieldLevelSecurity
{
    /// <summary>
    /// Aplica a segurança por campo a um DTO da API: esconde na consulta, limpa na inclusão e recusa a alteração
    /// ou a exclusão dos campos que o usuário não pode tocar.
    /// </summary>
    /// <typeparam name="TDto">Tipo do DTO.</typeparam>
    public interface IFieldLevelSecurityChecker<TDto> where TDto : SOLRITRABaseDTO
    {
        /// <summary>
        /// Retorna os caminhos das propriedades do DTO que as restrições de consulta escondem.
        /// </summary>
        /// <param name="denyViewItems">Restrições de consulta do usuário.</param>
        IEnumerable<string> GetDeniedViewItems(IEnumerable<FieldLevelSecurityInfo> denyViewItems);

        /// <summary>
        /// Na inclusão, volta ao valor default as propriedades que o usuário não pode alterar.
        /// </summary>
        /// <param name="dto">DTO a incluir.</param>
        /// <param name="denyInsert">Restrições de alteração do usuário.</param>
        void CheckForInsert(TDto dto, IEnumerable<FieldLevelSecurityInfo> denyInsert);

        /// <summary>
        /// Na alteração, recusa (<see cref="SOLRITRAFieldsSecurityException"/>) a mudança de uma propriedade que o usuário não pode alterar.
        /// </summary>
        /// <param name="dto">DTO alterado.</param>
        /// <param name="dtoDefault">DTO gravado (valores de referência); null usa os defaults do mapeamento.</param>
        /// <param name="denyEdit">Restrições de alteração do usuário.</param>
        /// <param name="context">Put ou Patch.</param>
        void CheckForEdit(TDto dto, TDto dtoDefault, IEnumerable<FieldLevelSecurityInfo> denyEdit, ApiFieldLevelSecurityEditContext context = ApiFieldLevelSecurityEditContext.Put);

        /// <summary>
        /// Na exclusão, recusa (<see cref="SOLRITRAFieldsSecurityException"/>) se houver campo que o usuário não pode alterar.
        /// </summary>
        /// <param name="denyEdit">Restrições de alteração do usuário.</param>
        void CheckForDelete(IEnumerable<FieldLevelSecurityInfo> denyEdit);
    }
}
