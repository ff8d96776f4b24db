// Stand-in de DevExpress.Utils.Extensions (DevExpress.Utils, DevExpress WinForms), pacote que nenhum registro
// serve. Só o ForEach que SOLRITRANotifyServerExecutorController chama.
using System;
using System.Collections.Generic;

namespace DevExpress.Utils.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Executa <paramref name="action"/> para cada item, em ordem.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            foreach (T item in source)
                action(item);
        }
    }
}
