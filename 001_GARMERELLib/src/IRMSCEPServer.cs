/*
 * Service contract for CEP lookups by request object or by code. It also turns row rowIndex of a
 * result table into a CEPInfoResponse and offers an availability check.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSCEPServer : IRMSServer
    {
        [OperationContract]
        DataTable CEPSearch(CEPInfoRequest cep);
        [OperationContract]
        CEPInfoResponse CEPSearchByCode(string cepCode);
        [OperationContract]
        CEPInfoResponse GetCEPFromRow(DataTable table, int rowIndex);
        [OperationContract]
        bool IsCEPAvailable();
    }
}
