/*
 * Defines a contract that builds an XML schema document from a list of REST data server
 * descriptions.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Xml.Linq;

namespace GARMEREL.Lib.Interfaces.FrameHTML
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSSchemaProvider
    {
        [OperationContract]
        XDocument GetSchema(List<GARMEREL.Lib.Interfaces.RestService.SOLRITRARestDataServerInfo> serverInfoList);
    }
}
