namespace GARMEREL.Lib
{
    /// <summary>
    /// Contém os metodos de extensão
    /// </summary>
    public static class SOLRITRAExtensionMethods
    {
        ///<summary>
        /// Esta função extende a função Substring para evitar a Exception quando startIndex + length é maior que o tamanho da string
        ///</summary>
        ///<param name="value">String de origem</param>
        ///<param name="startIndex">Início do substring</param>
        ///<param name="length">Quantidade de caracteres de substring</param>
        ///<return>Retorna o Substring que é a porção da string que começa em startIndex e tem comprimento length. Se o comprimento da string não suportar, retorna a partir de startIndex até o fim.</return>
        public static string SafeSubstring(this string value, int startIndex, int length)
        {
            if (startIndex + length < value.Length)
            {
                return value.Substring(startIndex, length);
            }

            return value.Substring(startIndex);
        }
    }
}
