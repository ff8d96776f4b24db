using System.ServiceModel;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.LicenceServer;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Server.Properties;

namespace GARMEREL.Lib.Server
{
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [SOLRITRAServerInfo(typeof(Resources), "SOLRITRAHealthCheck", "G")]
    public class SOLRITRAHealthCheckServer : SOLRITRAServer, IRMSHealthCheckServer
    {
        public SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckLicenseEntity> CheckLicense()
        {
            ServiceAuthenticate();

            using (IRMSHealthCheckMod healthcheckMod = CreateModule<SOLRITRAHealthCheckMod>())
            {
                return healthcheckMod.CheckLicense();
            }
        }

        public SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodConsumeLicenseEntity> ConsumeLicense()
        {
            ServiceAuthenticate();

            using (IRMSHealthCheckMod healthcheckMod = CreateModule<SOLRITRAHealthCheckMod>())
            {
                return healthcheckMod.ConsumeLicense();
            }
        }

        public SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckDatabaseEntity> CheckDatabase(string aliasName)
        {
            using (IRMSHealthCheckMod healthcheckMod = CreateModule<SOLRITRAHealthCheckMod>())
            {
                return healthcheckMod.CheckDatabase(aliasName);
            }
        }

        /// <summary>
        /// Autenticação do serviço via LoginAsService.
        /// </summary>
        /// <param name="aliasName">VALRELIN_RM_11 ou VALRELIN_MASTER</param>
        /// TVAL-65104 - Forçar a autenticação do serviço
        private void ServiceAuthenticate(string aliasName = "")
        {
            string alias = aliasName;
            if (!SOLRITRAContextManager.IsAuthenticated())
            {
                if (string.IsNullOrWhiteSpace(alias))
                    alias = SOLRITRAUtils.GetCurrentAliasWithoutPrincipal();

                //AutoDispose: Deixar destruir automaticamente. CorporePrincipal com IsInternal = true --> idealmente CorporePrincipal deve ser destruído. Porém, é limitado
                // no ambiente de execução. Para manter o principal em contexto, o que é feito pelo SetContextData, é preciso de algo permanente. Como o 
                // CorporePrincipal do AD será utilizado para acesso ao ambiente, fica mais seguro em nível de multithreading deixar que o garbage collector
                // decida o momento de destruir o objeto.
                using(IRMSLoginAsServiceModule loginAsServiceModule = SOLRITRABroker.CreateObject<IRMSLoginAsServiceModule>("SOLRITRALoginAsServiceModule"))
                {
                   //1- Servico: Health Check
                    CorporePrincipal principal = loginAsServiceModule.ExecuteService(alias, "RMServices");

                   //2- Set de Usuario
                    SOLRITRAContextManager.Principal = principal;
                    SOLRITRAContextManager.SetContextData(SOLRITRAContextManager.Principal);
                }
            }

            if (SOLRITRAContextManager.IsAuthenticated())
                InitServer();
        }
    }
}
