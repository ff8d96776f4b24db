using System;

namespace GARMEREL.Lib.SensitiveArtifacts
{
    /// <summary>
    /// Módulo do registro de acesso a dados sensíveis.
    /// </summary>
    public interface IRMSSensitiveAccessModule : IRMSModule, IDisposable
    {
        /// <summary>
        /// Registra o acesso aos campos sensíveis que a consulta SQL (GCONSSQL) retorna.
        /// </summary>
        /// <param name="codColigada">Coligada da consulta.</param>
        /// <param name="codSistema">Aplicação da consulta.</param>
        /// <param name="codSentenca">Código da consulta.</param>
        void SaveSqlAcessSensitiveField(int codColigada, string codSistema, string codSentenca);
    }
}
