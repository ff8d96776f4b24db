using System;
using System.Collections.Generic;
using System.Threading;

namespace GARMEREL.Lib.Threading
{
    /// <summary>
    /// Threads avulsas que o host dispara fora do pool do .NET (ex.: gravação de logs no slave).
    /// </summary>
    public static class RMTaskPool
    {
        private static readonly List<Thread> threads = new List<Thread>();

        #region Métodos públicos estáticos

        /// <summary>
        /// Registra a thread no pool, que a acompanha até terminar.
        /// Ao registrar, retira do pool as threads que já terminaram.
        /// </summary>
        /// <param name="thread">Thread criada pelo chamador (iniciada ou não).</param>
        public static void Add(Thread thread)
        {
            if (thread == null)
                throw new ArgumentNullException(nameof(thread));

            lock (threads)
            {
                threads.RemoveAll(t => t.ThreadState.HasFlag(ThreadState.Stopped));
                threads.Add(thread);
            }
        }

        #endregion
    }
}
