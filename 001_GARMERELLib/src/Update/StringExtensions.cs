namespace GARMEREL.Lib.Update
{
    /// <summary>
    /// Utilitários de texto dos endereços de atualização.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Garante que o endereço termina com uma barra.
        /// </summary>
        public static string EnsureTrailingSlash(string address)
        {
            if (string.IsNullOrEmpty(address) || address.EndsWith("/"))
                return address;
            return address + "/";
        }
    }
}
