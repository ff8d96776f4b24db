namespace GARMEREL.Lib.Data.DbSqlServer
{
    /// <summary>
    /// Utilitários da montagem de strings de conexão.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Formata o texto com os argumentos informados.
        /// </summary>
        public static string FormatString(string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
