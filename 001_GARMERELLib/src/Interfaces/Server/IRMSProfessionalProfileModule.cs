/*
 * Module-level switch that says whether the professional profile page is shown.
 */
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces.Server
{
    [ServiceContract]
    public interface IRMSProfessionalProfileModule : IRMSModule
    {
        [OperationContract]
        bool ShowProfessionalProfilePage();
    }
}
