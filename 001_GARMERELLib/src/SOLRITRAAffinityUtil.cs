using System;
using System.Diagnostics;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib
{

    /// <summary>
    /// Classe especializada como helper para setar o CpuAffinity.
    /// </summary>
    public static class SOLRITRAAffinityUtil
    {
        /// <summary>
        /// Seta o máximo de CPUS que um determinado processo pode usar.
        /// </summary>
        /// <param name="mask">Mascára com número de CPUs que pode deixar a aplicação usar.</param>
        public static void SetCpuAffinity(int mask)
        {
            Process.GetCurrentProcess().ProcessorAffinity = (IntPtr)mask;
            Trace.Write("Setando a afinidade de CPU para " + mask.ToString());
        }

        /// <summary>
        /// Seta as limitações da afinidade de CPU que a aplicação pode usar.
        /// </summary>
        public static void SetCpuAffinity()
        {
            int cpuMask = Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.CPUAFFINITYMASK, false);
            if (cpuMask > 0)
            {
                SetCpuAffinity(cpuMask);
            }
        }
    }
}
