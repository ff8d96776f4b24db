/*
 * Declares a WCF service that returns NPS display parameters for a system code and user name, and
 * an action that is configured with those parameters.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib.Nps
{
    [ServiceContract( Namespace = "http://www.valrelin.com/" )]
    public interface IClientNpsService : IRMSServer, IDisposable
    {
        [OperationContract]
        NpsDisplayParams GetDisplayParamsOrNull( string codSistema, string username );
    }

    public interface IShowNpsAction
    {
        void Configure(NpsDisplayParams parameters);
    }
}
