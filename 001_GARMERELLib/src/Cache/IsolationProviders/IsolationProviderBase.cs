/*
 * Finds, for log messages, which method outside the cache layer triggered an isolation lookup. It
 * walks the current call stack from the innermost frame outward, skips frames whose declaring
 * type's full name contains "RM.Lib.Cache.", and returns the first remaining type-and-method name.
 */
using GARMEREL.Lib.Monitoring.Tracklog;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace GARMEREL.Lib.Cache.IsolationProviders
{
    // MANTIDA = NECESSARIA POIS É UTILIZADA NAS IMPLEMENTÇÕES DE CACHÊ.
    public class IsolationProviderBase
    {
        internal string GetMethodCallerBeforeRmLibCache()
        {
            // by default from old version - RM.Lib.dll!RM.Lib.Cache.IsolationProviders.IDataBaseIsolationProvider.GetIsolationKey()
            // at 03/2021: RM.Lib.Cache.IsolationProviders.IDataBaseIsolationProvider.GetIsolationKey method called by RM.Lib.Security.DataBaseCache..ctor

            StackTrace t = new StackTrace();
            StackFrame[] frames = t.GetFrames();
            foreach (var f in frames)
            {
                var method = f.GetMethod();
                if (method != null)
                {
                    // FullName separates nested types with '+', so replacing it gives a dotted
                    // path, e.g. Outer+Inner becomes Outer.Inner.
                    string metodo = (method.DeclaringType.FullName).Replace('+', '.');
                    if (metodo.Contains("RM.Lib.Cache."))
                        continue;
                    return metodo + "." + method.Name;
                }
            }
            // Reached only when every frame with a method belongs to a type whose name contains
            // the cache namespace.
            return String.Empty;
        }
    }
}
