using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.SmartX.Intf
{
    /// <summary>
    /// Servidor SmartX: gatilhos e modelos SmartX que o workflow pode vincular.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSmartXServer : IRMSServer
    {
        /// <summary>
        /// Retorna lista de todos os gatilhos SmartX que podem ser vinculados a uma regra monitorada por workflow
        /// </summary>
        [OperationContract]
        SOLRITRAWorkflowTrigger[] GetTriggers();

        /// <summary>
        /// Retorna lista de todos os modelos SmartX
        /// </summary>
        [OperationContract]
        IEnumerable<SOLRITRASmartXWorkflowModels> GetModels();
    }
}
