using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.Foundation.FileRepo
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IFileRepoConnectorsServer : IRMSServer, IDisposable
    {
        #region OperationContracts
        /// <summary>
        /// Retorna a lista de conectores através do id da company corrente.
        /// </summary>
        /// <param name="companyId">Id da company para o select</param>
        /// <param name="systemCode">Código do system para o select</param>
        [OperationContract]
        Dictionary<int, string> GetConnectorsString(short companyId, string systemCode);
        #endregion OperationContracts
    }
}
