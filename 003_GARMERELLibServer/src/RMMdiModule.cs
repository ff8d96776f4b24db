/*
 * Reads and writes the environment code stored in GPARAMS through this module's database services,
 * and turns a code into display text. It also reads the licence server address from the cached
 * parameters of the GPARAMS module. After each environment update, that module's cache is cleared,
 * so later cached reads pick up the new value.
 */
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server
{
    public class RMMdiModule : SOLRITRAModule
    {
        public int? GetEnvironment()
        {
            // NOLOCK lets this read go ahead without waiting on locks held by other transactions,
            // so it may see uncommitted data.
            object varEnv = DBS.QueryValue(null,
              @"SELECT ENVIRONMENT FROM GPARAMS (NOLOCK)");

            return SOLRITRAConvert.ToNullableInt32(varEnv);

        }

        public static string GetEnvironmentString(int? environment)
        {
            if (environment == null)
                return Properties.Resources.SLibEnvironmentUndefined;

            // Any numeric code is cast to the enum without error, even one with no matching
            // member, before its resource string is looked up.
            SOLRITRAEnvironmentBDEnum environmentBD = (SOLRITRAEnvironmentBDEnum)SOLRITRAConvert.ToInt16(environment, 1);
            return SOLRITRAEnumResource.GetEnumStringResource(environmentBD);
        }

        public void UpdateEnvironment(int? environment)
        {
            DBS.QueryExec(@"UPDATE GPARAMS SET 
            ENVIRONMENT = :CONTROLE,
            RECMODIFIEDBY = 'SYSTEM', 
            RECMODIFIEDON = $DATE",
            environment);

            // Clearing the cache keeps readers of CachedGParams, such as GetLicenceServerAddress,
            // from getting parameters loaded before this update.
            using (IGParamsCacheManagement gParamsCacheModule = SOLRITRABroker.CreateObject<IGParamsCacheManagement>("GPARAMSModule"))
            {
                gParamsCacheModule.ClearCache();
            }
        }

        /// <summary>
        /// Retorna o endereço atrelado a GPARAMS
        /// </summary>
        /// <returns></returns>
        public string GetLicenceServerAddress()
        {
            using (IGParamsModule gParamsModule = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule"))
            {
                // The module is handed this module's database services before CachedGParams is
                // read, and a null address comes back as an empty string.
                gParamsModule.SetDbServices(DBS, null);
                return gParamsModule.CachedGParams.Licenceserveraddress ?? string.Empty;
            }
        }
    }
}
