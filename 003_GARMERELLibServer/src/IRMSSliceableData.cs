using System.Data;
using System.ServiceModel;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Consulta das execuções (fatias) dos jobs de processos fatiados.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSliceableData : IRMSServer
    {
        /// <summary>
        /// Lista as execuções dos jobs informados, ordenadas pela coluna indicada (1 a 19; 0 = sem ordenação).
        /// </summary>
        [OperationContract]
        DataSet ReadViewProcessList(object[] primaryKeys, int orderByColumn = 0);
    }
}
