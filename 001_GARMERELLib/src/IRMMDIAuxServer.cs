/*
 * Service contract exposing one check for a developer environment.
 */
using System.ServiceModel;


namespace GARMEREL.Lib{

[ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
public interface IRMMDIAuxServer:IRMSServer{

//Metodos 

[OperationContract]
    bool IsDeveloperEnvironment();
}
}
