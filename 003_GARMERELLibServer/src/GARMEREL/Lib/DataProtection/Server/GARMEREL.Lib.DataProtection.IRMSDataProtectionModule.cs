using System;
using GARMEREL.Lib;

#region Interface Com Métodos Customizados

namespace GARMEREL.Lib.DataProtection.Server
{
	/// <summary>
	/// Módulo servidor de regras de negócio da classe do módulo Data Protection.
	/// </summary>	
	public interface IRMSDataProtectionModule : IRMSModule, System.IDisposable
	{
        void WriteViewLog(DataProtectionReadLogDTO dto);
    }
}

#endregion
