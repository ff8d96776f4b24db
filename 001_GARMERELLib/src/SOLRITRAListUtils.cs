using System;
using System.Collections.Generic;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Utilitários para listas em memória.
    /// </summary>
    public static class SOLRITRAListUtils
    {
        /// <summary>Obtém uma página da lista.</summary>
        /// <param name="list">Lista completa.</param>
        /// <param name="startRecord">Índice (base zero) do primeiro registro da página.</param>
        /// <param name="pageSize">Quantidade máxima de registros da página.</param>
        /// <returns>Nova lista com os registros da página; vazia se <paramref name="startRecord"/> passar do fim.</returns>
        public static List<T> PaginateList<T>(List<T> list, int startRecord, int pageSize)
        {
            if (list == null)
                return new List<T>();

            int start = Math.Max(0, startRecord);
            if (start >= list.Count || pageSize <= 0)
                return new List<T>();

            return list.GetRange(start, Math.Min(pageSize, list.Count - start));
        }

        /// <summary>Obtém uma cópia da lista com os itens em ordem aleatória (Fisher-Yates).</summary>
        public static List<T> Randomize<T>(List<T> list)
        {
            List<T> result = new List<T>(list);
            Random random = new Random(Guid.NewGuid().GetHashCode());

            for (int i = result.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                T item = result[i];
                result[i] = result[j];
                result[j] = item;
            }
            return result;
        }
    }
}
