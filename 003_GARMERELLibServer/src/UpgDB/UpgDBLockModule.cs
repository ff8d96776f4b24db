using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Version;

namespace GARMEREL.Lib.UpgDB
{
    /// <summary>
    /// Trava de atualização da base ("UpgDBLockModule", lida por SOLRITRALogin.CheckUpgradeKey):
    /// base de dados com versão anterior à do produto aguarda a atualização e só aceita o login da atualização.
    /// </summary>
    public class UpgDBLockModule : SOLRITRAModule, IUpgDBLockModule
    {
        /// <summary>
        /// Recusa o login quando a base (<paramref name="dbVersion"/>) é anterior à versão do produto,
        /// salvo o login da atualização (<paramref name="upgradeLogin"/>).
        /// </summary>
        public void CheckLoginRM(string dbVersion, bool upgradeLogin)
        {
            if (upgradeLogin)
                return;

            if (SOLRITRAVersion.CompareVersions(dbVersion, SOLRITRAVersion.CorporeVersion, SOLRITRAVersion.VersionType.Build) < 0)
                throw new SOLRITRAValidateException(Resources.SLibOlderDbVersion.FormatWith("RM", SOLRITRAVersion.CorporeVersion, dbVersion));
        }
    }
}
