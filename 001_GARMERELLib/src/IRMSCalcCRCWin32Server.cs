/*
 * Service contract for CRC computations, either over parameters and licence or in full, and for
 * recording a version code; each operation name is pinned to its method name.
 */
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSCalcCRCWin32Server : IRMSServer 
    {
        [OperationContract(Name="CalcCRCParamsLicence")]
        string CalcCRCParamsLicence();
        [OperationContract(Name="CalcCRCFull")]
        void CalcCRCFull();
        [OperationContract(Name="GravaVersao")]
        void GravaVersao(string codVersao);
    }
}
