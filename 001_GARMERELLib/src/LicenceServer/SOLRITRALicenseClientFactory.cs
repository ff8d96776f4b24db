/*
 * Chooses the license client for the current process. A test base on the server gets the test
 * provider. Server-side code, PortalWeb and WebServices get the cloud web client, and everything
 * else gets the cloud client. SOLRITRAApplicationException propagates unchanged; any other failure
 * is logged and falls back to the cloud client.
 */
using GARMEREL.Lib.Client;
using GARMEREL.Lib.Log;
using GARMEREL.Lib.Monitoring;
using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Properties;
using System;

namespace GARMEREL.Lib.LicenceServer
{
    internal static class SOLRITRALicenseClientFactory
    {
        #region Methods

        internal static IRMSLicenseClient GetImplementation()
        {
            try
            {
                IRMSLicenseClient result = SOLRITRALicenseClientCloud.Instance;
                if (IsTestBase())
                {
                    result = SOLRITRALicenseClientTestProvider.Instance;
                    SOLRITRATracklog.Warning
                        (
                        LogOption.Both,
                        TargetLog.RmLib.LicenseServer.Instance,
                        "PROVEDOR DE TESTE"
                        );
                }
                else if (!(!SOLRITRABroker.InServerSide() && SOLRITRASession.Context.Environment != SOLRITRAEnvironment.PortalWeb) || SOLRITRASession.Context.Environment == SOLRITRAEnvironment.WebServices)
                {                 
                    // The condition above reduces to InServerSide, or an environment of PortalWeb
                    // or WebServices.
                    result = SOLRITRALicenseClientCloudWeb.Instance;

                }

                return result;
            }
            catch (SOLRITRAApplicationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any non-application failure, including one from the IsTestBase server call, is
                // logged here before falling back.
                SOLRITRASnowden.Write(string.Format(Resources.SLibErrorInicializarLicenseServer, ex.ToString()));

                SOLRITRATracklog.Error
                (
                    LogOption.Both,
                    TargetLog.RmLib.LicenseServer.Instance,
                    "ERRO AO OBTER O PROVEDOR",
                    ex
                );

                return SOLRITRALicenseClientCloud.Instance;
            }
        }

        private static bool IsTestBase()
        {
            // The server proxy is disposed as soon as the test-base check returns.
            using var server = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer");
            return server.IsTestBase();
        }

        #endregion Methods
    }
}
