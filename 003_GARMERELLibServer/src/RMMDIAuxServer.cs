namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Server com funcionalidades complementares para a RMMdi.
    /// </summary>
    [SOLRITRAServerInfo()]
    public class RMMDIAuxServer : GARMEREL.Lib.Server.SOLRITRAServer, IRMMDIAuxServer
    {
        /// <summary>
        /// Identifica se as funcionalidades de desenvolvimento estão habilitadas.
        /// </summary>
        /// <returns>TRUE / FALSE</returns>
        public bool IsDeveloperEnvironment()
        {
            return IsHomologEnvironment() || IsTesteBase(); 
        }

        private bool IsHomologEnvironment()
        {
            using (IRMMdiServer serverMDI = SOLRITRABroker.CreateServer<IRMMdiServer>("RMMdiServer"))
            {
                return serverMDI.IsHomologEnvironment();
            }
        }

        private bool IsTesteBase()
        {
            using (IRMSLicenceServer serverLicence = SOLRITRABroker.CreateServer<IRMSLicenceServer>("SOLRITRALicenceServer"))
            {
                return serverLicence.IsTestBase(); 
            }
        }
    }
}
