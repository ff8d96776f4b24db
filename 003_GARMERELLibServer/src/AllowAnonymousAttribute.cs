using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Marca uma operação REST que atende sem usuário autenticado.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
    public sealed class AllowAnonymousAttribute : Attribute
    {
    }
}
