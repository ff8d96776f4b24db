/*
 * Adds a ReadLookupView overload that takes one ReadLookupViewEventArgs. It needs its own
 * MessageName and Name because the base IRMSDataServer already exposes ReadLookupView as
 * ReadLookupView1.
 */
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSDataServerLookupArgs : IRMSDataServer
    {
        [WebMethod(MessageName = "ReadLookupViewLookUpArgs")]
        [OperationContract(Name = "ReadLookupViewLookUpArgs")]
        DataSet ReadLookupView(ReadLookupViewEventArgs args);
    }
}
