using System.Text;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Provê métodos estáticos para serem utilizados sobre vetores ja em 
    /// formato de string já em .Net .
    /// </summary>
    public static class SOLRITRAArray
    {
        /// <summary>
        /// Retorna vetor para ser usado pelos métodos da Execute. Tem o mesmo comportamento do SOLRITRAArray.
        /// </summary>
        /// <param name="items">Conjuto de items para gerar um string array.</param>
        /// <returns>Array de strings gerado.</returns>
        public static object[] MergeArrays(params object[] items)
        {
            // Checa se existem arrays no mode
            int newSize = 0;
            foreach (object item in items)
            {
                if (item is object[])
                    newSize += ((object[])item).Length;
                else
                    newSize++;
            }

            // Faz o merge de arrays e valores
            object[] newParams = new object[newSize];
            int currentPos = 0;
            foreach (object item in items)
            {
                if (item is object[])
                {
                    System.Array.Copy((object[])item, 0, newParams, currentPos, ((object[])item).Length);
                    currentPos += ((object[])item).Length;
                }
                else
                {
                    newParams[currentPos] = item;
                    currentPos++;
                }
            }

            return newParams;
        }

        /// <summary>
        /// Converte os items de uma array em uma string. 
        /// </summary>
        /// <param name="items">Array de items que deverão ser convertidos em string.</param>
        /// <returns>String com os items da array.</returns>
        public static string ArrayToString(params object[] items)
        {
            StringBuilder resultStr = new StringBuilder();
            for (int i = 0; i < items.Length; i++)
                resultStr.AppendFormat("{0};", items[i]);
            return resultStr.ToString();
        }
    }
}
