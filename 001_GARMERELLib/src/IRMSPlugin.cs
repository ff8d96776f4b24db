/*
 * WCF contract letting a caller register an event string with a plugin.
 */
using System.ServiceModel;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSPlugin
    {
        [OperationContract]
        void RegisterEvents(IRMSCustom sender, string events);
    }
}
