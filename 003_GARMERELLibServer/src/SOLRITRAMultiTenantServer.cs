/*
 * Ensures the GPARAMS row has a tenant id, generating a new Guid when it is empty. The cached
 * value is checked first. Inside a transaction, the code then touches GPARAMS with a
 * self-assigning update, clears the cache, verifies the CRC and checks again before writing the id
 * and updating the CRC. Errors roll back and are only traced, and finally commits any transaction
 * still open.
 */
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using System;
using System.Diagnostics;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo(typeof(Properties.Resources), "SLibCaptionServerMultiTenant", "G")]
    public class SOLRITRAMultiTenantServer : SOLRITRAServer
    {
        public void RegisterTenant(string aliasName)
        {
            try
            {
                // Initialises the server on first use so DBS is available below.
                if (DBS == null)
                    this.InitServer();

                using (IGParamsModule module = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule"))
                {
                    module.SetDbServices(DBS);

                    var gparam = module.CachedGParams.Tenantid;

                    if (HasTenantId(gparam, aliasName))
                        return;

                    var moduleCache = (IGParamsCacheManagement)module;
                    var moduleCRC = (IGParamsCRCManagement)module;

                    DBS.BeginTransaction();

                    // Assigns the columns to themselves, writing the row inside the transaction
                    // without changing any value, before the cache is cleared and re-read.
                    DBS.QueryExec("UPDATE GPARAMS SET RECMODIFIEDON = RECMODIFIEDON, RECMODIFIEDBY = RECMODIFIEDBY");

                    moduleCache.ClearCache();

                    if (!moduleCRC.CheckCRCParams())
                        throw new SOLRITRAApplicationException(Properties.Resources.SLibInvalidGParamsCRC);

                    gparam = module.CachedGParams.Tenantid;

                    // Returning here leaves the transaction open, and the finally block commits
                    // it.
                    if (HasTenantId(gparam, aliasName))
                        return;

                    // A new Guid in string form becomes the tenant id, written with SYSTEM as the
                    // modifier.
                    gparam = SOLRITRAConvert.ToString(Guid.NewGuid());

                    var sqlStatement = @"
              UPDATE GPARAMS 
                 SET TENANTID = :TENANTID,
                     RECMODIFIEDON = $DATE,
                     RECMODIFIEDBY = :RECMODIFIEDBY";

                    DBS.QueryExec(sqlStatement, gparam, "SYSTEM");

                    moduleCRC.UpdateCRCParams();

                    Trace.WriteLine($"TenantId {gparam} gerado com sucesso para o alias {aliasName}", "#TenantID");
                }
            }
            catch (System.Exception ex)
            {
                DBS.Rollback();

                Trace.WriteLine($"Erro ao consultar/criar o TenantId na tabela GPARAMS para o alias {aliasName}: {ex.Message}", "#TenantID");
            }
            finally
            {
                if (DBS.InTransaction)
                    DBS.Commit();
            }
        }

        /// <summary>
        /// A non-empty id counts as present and is logged to the trace.
        /// </summary>
        private static bool HasTenantId(string tenantId, string aliasName)
        {
            if (!string.IsNullOrEmpty(tenantId))
            {
                Trace.WriteLine($"Já existe o TenantId {tenantId} para o alias {aliasName}.", "#TenantID");
                return true;
            }

            return false;
        }
    }
}
