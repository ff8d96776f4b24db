/*
 * Service contract that returns company codes as short arrays for a user, either by security id,
 * by system, or from a given array. It also checks whether a user is a supervisor globally, in any
 * company, or in one company and system.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSApiServer : IRMSServer
    {

        [OperationContract]
        short[] GetAllowedColigadas(int securityId, string user);

        [OperationContract]
        short[] GetAllowedColigadasBySystem(string user, string codSistema);
        
        [OperationContract]
        short[] GetAllowedColigadaWithSupervisor(short[] coligadas,  string user, string codSistema);

        [OperationContract]
        bool IsGlobalSupervisorInAnyCompany(string codUsuario);

        [OperationContract]
        bool IsSupervisorInAnyCompany(string codUsuario);

        [OperationContract]
        bool IsGlobalOrCurrentSystemSupervisorInCompany(string codUsuario, short codColigada, string codSistema);

    }
}
