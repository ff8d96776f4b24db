using Castle.MicroKernel;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using GARMEREL.Lib.KVStorage.CorporeMemcachedSocket;
using GARMEREL.Lib.KVStorage.Serialization;

namespace GARMEREL.Lib.Cache.KVSCache
{
    /// <summary>
    /// Facility de inicialização do Windsor no KVSCache.
    /// </summary>
    public class KVSCacheInstaller : IWindsorInstaller
    {
        /// <summary>
        /// O método para registrar os componentes KVSCache à instância do Windsor.
        /// </summary>
        /// <param name="container">Container que receberá os componentes necessários para o KVSCache.</param>
        /// <param name="store">Deve ser null e será completamente ignorado.</param>
        public void Install(IWindsorContainer container, IConfigurationStore store)
        {
            // Registra serializadores
            container.Register(Component.For<ISerializer>()
                               .ImplementedBy<NSBsonSerializer>()
                               .Named(SerializationType.NSBson.ToString()));
            container.Register(Component.For<ISerializer>()
                              .ImplementedBy<NSJsonSerializer>()
                              .Named(SerializationType.NSJson.ToString()));
            container.Register(Component.For<ISerializer>()
                               .ImplementedBy<MSDataContractSerializer>()
                               .Named(SerializationType.MSDataContract.ToString()));

            container.Register(Component.For<IKVSCacheProvider>()
                                .ImplementedBy<KVSCacheProvider>());

            container.Install(
                new KVStorageInstaller(), // RM.Lib.KVStorage: stand-in em stubs/RM.Lib.KVStorage, compilado no GARMEREL.Lib
                Castle.Windsor.Installer.FromAssembly.Named("GARMEREL.Lib.Server")
            );
        }
    }
}
