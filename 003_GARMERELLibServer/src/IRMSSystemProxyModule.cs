using System;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo que informa o proxy HTTP configurado nos parâmetros globais do sistema.
    /// </summary>
    public interface IRMSSystemProxyModule : IRMSModule, IDisposable
    {
    }
}
