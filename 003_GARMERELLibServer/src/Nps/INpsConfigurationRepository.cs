using System.ServiceModel;

namespace GARMEREL.Lib.Server.Nps
{
    /// <summary>
    /// Configurações de NPS dos produtos, lidas do cliente Snowden.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface INpsConfigurationRepository : IRMSServer, global::Totvs.Snowden.Nps.INpsConfigurationRepository
    {
    }
}
