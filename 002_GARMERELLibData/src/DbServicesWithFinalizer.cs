namespace GARMEREL.Lib.Data
{
    /// <summary>
    /// DbServices com finalizador, usado com o Oracle: se a instância não for descartada (Dispose),
    /// o coletor de lixo ainda fecha e libera a conexão.
    /// </summary>
    public class DbServicesWithFinalizer : DbServices
    {
        #region Construtores

        internal DbServicesWithFinalizer(IDbServices dbs)
            : base(dbs)
        {
        }

        internal DbServicesWithFinalizer(ProviderType providerType, string connectionString, bool applicationIntentReadOnly)
            : base(providerType, connectionString, applicationIntentReadOnly)
        {
        }

        internal DbServicesWithFinalizer(string driverName, string connectionString)
            : base(driverName, connectionString)
        {
        }

        internal DbServicesWithFinalizer(string driverName, string connectionString, string dataServerName, string userName)
            : base(driverName, connectionString, dataServerName, userName)
        {
        }

        #endregion

        ~DbServicesWithFinalizer()
        {
            try
            {
                CleanUpInstance(true);
            }
            catch
            {
                // O finalizador nunca deve lançar exceções
            }
        }
    }
}
