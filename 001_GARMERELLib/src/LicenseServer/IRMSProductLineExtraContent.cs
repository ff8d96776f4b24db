using System;
using System.ServiceModel;

namespace GARMEREL.Lib.LicenseServer
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSProductLineExtraContent : IRMSServer, IDisposable
    {
        [OperationContract]
        string GetProductLineExtraContent(); //só deve retornar a parte extra do código, não o produto e a linha.
    }
}
