using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Marca um servidor do qual o host mantém uma única instância (ex.: os servidores de notificação,
    /// que controlam os executores de todos os alias).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public sealed class SingletonAttribute : Attribute
    {
    }
}
