/*
 * Server entry point for the professional-profile check. It initialises the server, creates the
 * module through the broker, gives it this server's database services and returns the module's
 * answer, disposing the module afterwards.
 */
using GARMEREL.Lib.Interfaces.Server;

namespace GARMEREL.Lib.Server.ProfessionalProfile
{
    [SOLRITRAServerInfo("PerfilProfissionalServer", "PerfilProfissionalModule")]
    public class SOLRITRAProfessionalProfileServer : SOLRITRAServer, GARMEREL.Lib.Interfaces.Server.IRMSProfessionalProfileServer
    {
        public bool ShowProfessionalProfilePage()
        {
            InitServer();
            using (var module = SOLRITRABroker.CreateObject<IRMSProfessionalProfileModule>(nameof(SOLRITRAProfessionalProfileModule)))
            {
                module.SetDbServices(DBS);
                return module.ShowProfessionalProfilePage();
            }
        }
    }
}
