using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using GARMEREL.Lib;
using GARMEREL.Lib.Api;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Módulo servidor do HealthCheck, utilizado para teste de comunicação e licença.
    /// </summary>	
    [ServiceContract(Namespace = SOLRITRADefines.TOTVS_HISTORICAL_NAMESPACE)]
    public interface IRMSHealthCheckServer : IRMSServer, System.IDisposable, IRMSServerAutoRegister
    {
        /// <summary>
        /// Verifica a licença.
        /// </summary>
        SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckLicenseEntity> CheckLicense();

        /// <summary>
        /// Consome uma licença.
        /// </summary>
        SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodConsumeLicenseEntity> ConsumeLicense();

        /// <summary>
        /// Verifica o acesso ao banco de dados do alias informado.
        /// </summary>
        SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckDatabaseEntity> CheckDatabase(string aliasName);
    }
    }
