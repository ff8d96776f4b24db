using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib;

namespace GARMEREL.Lib.Server.FieldLevelSecurity
{
    /// <summary>
    /// Implementação de <see cref="IRMSFieldLevelSecurityModule"/>: as restrições de campo (GAUTZTAB) dos perfis do usuário
    /// na coligada do contexto, lidas por <see cref="SOLRITRASecurityUtilsMod"/>.
    /// </summary>
    public class SOLRITRAFieldLevelSecurityModule : SOLRITRAModule, IRMSFieldLevelSecurityModule
    {
        /// <summary>
        /// Retorna as restrições de campo dos perfis do usuário, na coligada do contexto, que atendem ao filtro.
        /// Com vários perfis, o campo fica restrito se algum perfil o restringe.
        /// </summary>
        public IEnumerable<FieldLevelSecurityInfo> GetPermisUsuario(string codUsuario, Func<FieldLevelSecurityInfo, bool> predicate)
        {
            int codColigada = SOLRITRAContextManager.Principal?.CodColigada ?? 0;

            DataTable restricoes;
            using (SOLRITRASecurityUtilsMod securityUtilsMod = this.CreateModule<SOLRITRASecurityUtilsMod>())
            {
                restricoes = securityUtilsMod.GetRestrictedFieldsFromTablesFilteredbyPermiss(codColigada, codUsuario, string.Empty).Tables["GAUTZTAB"];
            }

            return restricoes.Rows.Cast<DataRow>()
                .GroupBy(r => new { Tabela = SOLRITRAConvert.ToString(r["TABELA"]).Trim().ToUpper(), Coluna = SOLRITRAConvert.ToString(r["COLUNA"]).Trim().ToUpper() })
                .Select(g => new FieldLevelSecurityInfo
                {
                    TableName = g.Key.Tabela,
                    ColumnName = g.Key.Coluna,
                    PodeConsultar = g.Any(r => SOLRITRAConvert.ToString(r["INDPODECONSULTAR"]).Trim() == "F") ? "F" : "T",
                    PodeAlterar = g.Any(r => SOLRITRAConvert.ToString(r["INDPODEALTERAR"]).Trim() == "F") ? "F" : "T"
                })
                .Where(predicate)
                .ToList();
        }
    }
}
