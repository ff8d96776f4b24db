/*
 * Hands out Unix-time seconds that strictly increase across every instance in the process, since
 * the last value is kept in one static field.
 */
using System;
using System.Threading;

namespace GARMEREL.Lib;

public class SOLRITRASystemClockService : Interfaces.IRMSSystemClockService
{
    #region CAMPOS PRIVADOS ESTÁTICOS
    private static long _lastUnixTimeSeconds;
    #endregion

    #region MÉTODOS PÚBLICOS DE INSTÂNCIA
    public long GetUniqueUnixTimeSeconds()
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        long last, next;

        do
        {
            last = Interlocked.Read(ref _lastUnixTimeSeconds);
            // Two calls within second 1000 return 1000 then 1001, so bursts can run ahead of the
            // clock; a failed CompareExchange retries with the winner's value.
            next = Math.Max(last + 1, now);
        }
        while (Interlocked.CompareExchange(ref _lastUnixTimeSeconds, next, last) != last);

        return next;
    }
    #endregion
}
