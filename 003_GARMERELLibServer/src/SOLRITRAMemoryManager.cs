using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.InteropServices;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Libera a memória que o host não usa mais quando a memória física da máquina está acima de um limite.
    /// </summary>
    public static class SOLRITRAMemoryManager
    {
        #region Métodos públicos estáticos

        /// <summary>
        /// Se o uso da memória física da máquina passa de <paramref name="maxMemoryUsed"/>%, coleta o lixo
        /// (compactando a área de objetos grandes) e, se pedido, devolve ao sistema as páginas do processo.
        /// Sem a informação de uso da memória (fora do Windows), não faz nada.
        /// </summary>
        /// <param name="shrinkWorkingSet">true: reduz também o working set do processo.</param>
        /// <param name="maxMemoryUsed">Percentual de uso da memória física a partir do qual a memória é liberada.</param>
        public static void ReleaseUnusedMemory(bool shrinkWorkingSet, int maxMemoryUsed)
        {
            int? memoryLoad = GetMemoryLoad();
            if (memoryLoad == null || memoryLoad.Value < maxMemoryUsed)
                return;

            Trace.WriteLine(string.Format("SOLRITRAMemoryManager: uso da memória física em {0}% (limite {1}%), liberando memória.",
                memoryLoad.Value, maxMemoryUsed));

            GCSettings.LargeObjectHeapCompactionMode = GCLargeObjectHeapCompactionMode.CompactOnce;
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            if (shrinkWorkingSet)
                ShrinkWorkingSet();
        }

        #endregion

        #region Métodos privados

        /// <summary>
        /// Percentual de uso da memória física da máquina, ou null se não for possível obtê-lo.
        /// </summary>
        private static int? GetMemoryLoad()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return null;

            try
            {
                MEMORYSTATUSEX status = new MEMORYSTATUSEX();
                status.dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX));
                if (!GlobalMemoryStatusEx(ref status))
                    return null;
                return (int)status.dwMemoryLoad;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SOLRITRAMemoryManager: não foi possível obter o uso da memória. " + ex.Message);
                return null;
            }
        }

        private static void ShrinkWorkingSet()
        {
            try
            {
                using (Process process = Process.GetCurrentProcess())
                    SetProcessWorkingSetSize(process.Handle, (IntPtr)(-1), (IntPtr)(-1));
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SOLRITRAMemoryManager: não foi possível reduzir o working set. " + ex.Message);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetProcessWorkingSetSize(IntPtr hProcess, IntPtr dwMinimumWorkingSetSize, IntPtr dwMaximumWorkingSetSize);

        #endregion
    }
}
