/*
 * Exposes three anonymous health-check operations over REST under api/v1/, marked to skip the
 * license check. Each operation opens an IRMSHealthCheckServer through SOLRITRABroker, calls the
 * matching method and disposes the server when done. A result with status OK is returned as its
 * Item through OK, and any other status returns the result's Message through InternalServerError.
 * An exception becomes an InternalServerError body with code FE006, carrying all inner exception
 * messages, plus a nested FE007 detail holding the stack trace.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using GARMEREL.Lib.Communications;
using GARMEREL.Lib.LicenceServer;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// IncludeExceptionDetailInFaults makes WCF put exception details into the faults it returns.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true)]
    [SOLRITRARestService("api/v1/")]
    [SOLRITRALicense(IgnoreLicense = true)]
    [SOLRITRAServerInfo(typeof(GARMEREL.Lib.Server.Properties.Resources), "SOLRITRAHealthCheck", "G")]
    public class healthcheck : SOLRITRARestApiServer, IRMSApiHealthCheckServer
    {
        /// <summary>
        /// Implementação do health/check.
        /// </summary>
        [AllowAnonymous]
        public Stream CheckLicense()
        {
            try
            {
                using (var server = SOLRITRABroker.CreateServer<IRMSHealthCheckServer>("SOLRITRAHealthCheckServer"))
                {
                    SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckLicenseEntity> result = server.CheckLicense();

                    // Only OK passes the item through; InternalServerError and every other status
                    // code give the same error response.
                    switch (result.StatusCode)
                    {
                        case (HttpStatusCode.InternalServerError):
                            return InternalServerError(result.Message);
                        case (HttpStatusCode.OK):
                            return OK(result.Item);
                        default:
                            return InternalServerError(result.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // FE006 carries the resource text formatted with all inner exception messages; the
                // FE007 detail added below carries ex.StackTrace.
                SOLRITRARestApiErrorEntity errorMessage = new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE006",
                    Message = Properties.Resources.SOLRITRAHealthCheckMsgStatusErro,
                    DetailedMessage = string.Format(Properties.Resources.SOLRITRAHealthCheckMethodCheckLicense, SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(ex))
                };

                errorMessage.Details.Add(new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE007",
                    Message = Properties.Resources.SOLRITRAHealthCheckMsgStackTrace,
                    DetailedMessage = ex.StackTrace
                });

                return InternalServerError(errorMessage);
            }
        }

        [AllowAnonymous]
        public Stream ConsumeLicense()
        {
            try
            {
                using (var server = SOLRITRABroker.CreateServer<IRMSHealthCheckServer>("SOLRITRAHealthCheckServer"))
                {
                    SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodConsumeLicenseEntity> result
                      = server.ConsumeLicense();

                    // Same status mapping as in CheckLicense.
                    switch (result.StatusCode)
                    {
                        case (HttpStatusCode.InternalServerError):
                            return InternalServerError(result.Message);
                        case (HttpStatusCode.OK):
                            return OK(result.Item);
                        default:
                            return InternalServerError(result.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Same error shape as in CheckLicense, using the license-consumption resource
                // text.
                SOLRITRARestApiErrorEntity errorMessage = new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE006",
                    Message = Properties.Resources.SOLRITRAHealthCheckMsgStatusErro,
                    DetailedMessage = String.Format(Properties.Resources.SOLRITRAHealthCheckMethodConsumeLicense, SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(ex))
                };

                errorMessage.Details.Add(new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE007",
                    Message = Properties.Resources.SOLRITRAHealthCheckMsgStackTrace,
                    DetailedMessage = ex.StackTrace
                });

                return InternalServerError(errorMessage);
            }
        }

        [AllowAnonymous]
        public Stream CheckDatabase()
        {
            // Delegates with a null alias, which is passed on unchanged to the server's
            // CheckDatabase.
            return this.CheckDatabase(null);
        }

        [AllowAnonymous]
        public Stream CheckDatabase(string aliasName)
        {
            try
            {
                using (var server = SOLRITRABroker.CreateServer<IRMSHealthCheckServer>("SOLRITRAHealthCheckServer"))
                {
                    SOLRITRARestApiResultEntity<SOLRITRAHealthCheckMethodCheckDatabaseEntity> result = null;

                    result = server.CheckDatabase(aliasName);

                    // Same status mapping as in CheckLicense.
                    switch (result.StatusCode)
                    {
                        case (HttpStatusCode.InternalServerError):
                            return InternalServerError(result.Message);
                        case (HttpStatusCode.OK):
                            return OK(result.Item);
                        default:
                            return InternalServerError(result.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Same error shape as in CheckLicense, using the database-check resource text.
                SOLRITRARestApiErrorEntity errorMessage = new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE006",
                    Message = Properties.Resources.SOLRITRAHealthCheckMsgStatusErro,
                    DetailedMessage = string.Format(Properties.Resources.SOLRITRAHealthCheckMethodCheckDatabase, SOLRITRAExceptionUtils.GetAllInnerExceptionMessages(ex))
                };

                errorMessage.Details.Add(new SOLRITRARestApiErrorEntity()
                {
                    Code = "FE007",
                    Message = Properties.Resources.SOLRITRAHealthCheckMsgStackTrace,
                    DetailedMessage = ex.StackTrace
                });

                return InternalServerError(errorMessage);
            }
        }
    }
}
