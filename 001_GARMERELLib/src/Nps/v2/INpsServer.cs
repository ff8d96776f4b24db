/*
 * Declares a WCF service that returns a survey URL as a string; the module argument is nullable,
 * so callers may pass null.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib.Nps.v2
{
    [ServiceContract( Namespace = "http://www.valrelin.com/" )]
    public interface INpsServer : IRMSServer, IDisposable
    {
        [OperationContract]
        string GetSurveyUrl( NPSModuleEnum.ProductModule? module );
    }
}
