/*
 * Defines a server contract, also published as an ASMX service conforming to Basic Profile 1.1,
 * that answers whether the professional profile page is shown.
 */
using System;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib.Interfaces.Server
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    public interface IRMSProfessionalProfileServer : IRMSServer, IDisposable
    {
        [OperationContract]
        bool ShowProfessionalProfilePage();
    }
}
