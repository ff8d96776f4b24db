using GARMEREL.Lib.LicenceServer;

namespace GARMEREL.Lib.Client
{
    /// <summary>
    /// Provedor de licenças de uma base de teste (o servidor de licenças informa IsTestBase): as licenças
    /// são pedidas ao License Server no slot de base de teste (<see cref="SOLRITRALicence.SLOT_BASEDETESTE"/>),
    /// com as mesmas regras e recusas do provedor normal.
    /// </summary>
    internal class SOLRITRALicenseClientTestProvider : SOLRITRALicenseClientCloudWeb, IRMSLicenseClient
    {
        #region Constructors

        private SOLRITRALicenseClientTestProvider() { }

        #endregion Constructors

        #region Properties

        internal static new IRMSLicenseClient Instance => new SOLRITRALicenseClientTestProvider();

        #endregion Properties

        #region Methods

        public override SOLRITRALicenseInfo GetLicense(int coligada, string usuario, int slotId, string actionName)
        {
            return base.GetLicense(coligada, usuario, SOLRITRALicence.SLOT_BASEDETESTE, actionName);
        }

        public new SOLRITRAContingencyProviderType GetContingencyProviderType()
        {
            return SOLRITRAContingencyProviderType.TestBase;
        }

        #endregion Methods
    }
}
