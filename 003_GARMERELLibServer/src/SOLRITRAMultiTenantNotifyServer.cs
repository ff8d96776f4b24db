using System;
using GARMEREL.Lib;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
	///<summary>
	/// <summary>
	/// Implementação do Servidor de Notificações para múltiplas organizações.
	/// </summary>
	///</summary>
	[Singleton]
	[SOLRITRAServerInfo(typeof(GARMEREL.Lib.Server.Properties.Resources), "SLibCaptionNotifyServerMultiTenant", SOLRITRAServerInfoAttribute.INSTANCEMODE_SINGLEDATABASE)]
	public class SOLRITRAMultiTenantNotifyServer: SOLRITRANotifyServer
	{
        protected override Type DoGetExecutorType(string aliasName)
        {
            return typeof(SOLRITRAMultiTenantExecutor);
        }
    }
} // RM.Lib.Server
