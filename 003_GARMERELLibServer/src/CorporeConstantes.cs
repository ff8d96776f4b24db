namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Constantes do banco do Corpore.
    /// </summary>
    public static class CorporeConstantes
    {
        /// <summary>
        /// Valores dos campos booleanos gravados como 'T'/'F'.
        /// </summary>
        public static class BooleanConstantes
        {
            public const string T = "T";
            public const string F = "F";
        }
    }
}
