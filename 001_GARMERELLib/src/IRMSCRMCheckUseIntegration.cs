/*
 * Service contract with one bool check for whether CRM integration is used.
 */
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSCRMCheckUseIntegration : IRMSServer
    {
        [OperationContract]
        bool UseCRMIntegration();
    }
}
