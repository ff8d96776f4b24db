using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib.GBkServer
{
    /// <summary>
    /// Módulo servidor de regras de negócio da classe GBkServer.
    /// </summary>	
    public interface IGBkServerModule : IRMSModule, System.IDisposable
    {
        IGBKSERVER_GET CachedGBkServer(string serverName);

        void ClearCache(string serverName);
    }
}
