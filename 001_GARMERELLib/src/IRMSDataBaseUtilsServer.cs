using System;
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSDataBaseUtilsServer : IRMSServer
    {
        /// <summary>
        /// Recupera a TimeZone do banco de dados
        /// </summary>
        [OperationContract]
        TimeZoneInfo GetDataBaseTimeZone();

    }
}
