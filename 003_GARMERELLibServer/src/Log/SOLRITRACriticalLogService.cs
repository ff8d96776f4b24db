using System;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using System.Diagnostics;

namespace GARMEREL.Lib.Server.Log
{
    /// <summary>
    /// Serviço (singleton pelo NotifyRegister) que garante que o SOLRITRACriticalLogExecutor está 
    /// rodando para cada um dos Aliases cadastrados no aplicacao-rm.config. 
    /// Faz assim se conectando um por vez aos bancos Oracle e evitando a criação de múltiplas conexões (bug #2195858). 
    /// </summary>
    [Singleton]
    [SOLRITRAServerInfo("")]
    public class SOLRITRACriticalLogService : SOLRITRAServer, IRMSServerNotifyRegister, IRMSHotReload
    {
        public void NotifyRegister()
        {
            SOLRITRANotifyServerOthersSingleton.Instance().LoadAlias();
            SOLRITRANotifyServerOthersSingleton.Instance().StartAllAlias(base.ServerClassName, GetExecutor);
        }

        private SOLRITRAExecutorBase GetExecutor(string aliasName)
        {
            var helper = new DbAliasHelper();
            var dbAlias = helper.GetDbAlias(aliasName);
            if (dbAlias is { Length: > 0 })
                return CreateCriticalLogExecutor(dbAlias[0]);
            
            return null;
        }
        
        private SOLRITRACriticalLogExecutor CreateCriticalLogExecutor(DbAlias alias)
        {
            string aliasName = alias.Alias;
            const int minutes = 1440; // um dia
            Trace.WriteLine("Criando CriticalLogService: alias=" + aliasName);
            try
            {
                var criticalLogExecutor = new SOLRITRACriticalLogExecutor(aliasName, minutes);
                criticalLogExecutor.Start();
                return criticalLogExecutor;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Erro ao criar CriticalLogService para o alias {aliasName}: {ex.Message}");
                return null;
            }
        }

        public void NotifyUnregister()
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StopAllAlias(base.ServerClassName);
        }

        /// <summary>
        /// Recebe notificação de activeDynamicAlias comandada pelo cliente (no clientAppFacade.aliasServerHotSwap) ou por código interno
        /// <param name="parms">Os nomes dos aliases a serem manipulados</param> 
        /// </summary>
        public void Start(StartParams parms)
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StartByAlias(ServerClassName, parms.AliasName, GetExecutor);
        }

        /// <summary>
        /// Recebe notificação de shutdownDynamicAlias comandada pelo cliente (no clientAppFacade.aliasServerHotSwap) ou por código interno
        /// <param name="parms">Os nomes dos aliases a serem manipulados</param> 
        /// </summary>
        public void Stop(StopParams parms)
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        /// <summary>
        /// Recebe notificação de shutdownDynamicAlias comandada pelo cliente (no clientAppFacade.aliasServerHotSwap) ou por código interno
        /// <param name="parms">Os nomes dos aliases a serem manipulados</param> 
        /// </summary>
        public void ForceStop(ForceStopParams parms)
        {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        /// <summary>
        /// Retorna disponibilidade do serviço
        /// </summary>
        public CheckResult Check(CheckParams parms)
        {
            return SOLRITRANotifyServerOthersSingleton.Instance().CheckByAlias(parms.AliasName, ServerClassName);
        }
    }
}
