using System.ServiceModel;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Servidor das permissões de fatiamento de processos por servidor de jobs.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSlicingSecurityServer : IRMSServer
    {
        [OperationContract]
        SlicingSecurityItem GetSlicingSecurity(string jobServerName);
    }
}
