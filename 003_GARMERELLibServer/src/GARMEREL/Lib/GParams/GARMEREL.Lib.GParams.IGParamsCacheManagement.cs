using System;
using GARMEREL.Lib;

namespace GARMEREL.Lib.GParams
{
	/// <summary>
	/// Modulo de Cache de parâmetros do sistema GParams.
	/// </summary>	
	public interface IGParamsCacheManagement : IRMSModule, System.IDisposable
    {
        bool ClearCache();
    }
    }
