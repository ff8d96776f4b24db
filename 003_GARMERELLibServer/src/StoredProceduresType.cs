namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Momento em que uma stored procedure associada a uma consulta SQL é executada (GCONSSQLSTOREDPROCS.TIPO).
    /// </summary>
    public enum StoredProceduresType
    {
        /// <summary>
        /// Antes da execução da consulta.
        /// </summary>
        BeforeExecuteQuery = 0,
        /// <summary>
        /// Depois da execução da consulta.
        /// </summary>
        AfterExecuteQuery = 1
    }
}
