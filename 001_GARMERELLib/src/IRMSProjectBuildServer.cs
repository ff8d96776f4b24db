/*
 * WCF contract to register assemblies, either all at once or for a single project given by its
 * code.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace="http://www.valrelin.com/")]
    public interface IRMSProjectBuildServer : IRMSServer, IDisposable
    {
        [OperationContract]
        void RegisterAssemblies();
        [OperationContract]
        void RegisterAssembliesProject(string codPrj);
    }
}
