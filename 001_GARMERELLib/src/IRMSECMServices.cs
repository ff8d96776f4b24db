/*
 * A WCF contract with one operation, which takes server, port, site, user, pass and empresa
 * strings and returns URLs in a DataSet.
 */
using System.ServiceModel;
using System.Data;


namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSECMServices : IRMSServer
    {
        [OperationContract]
        DataSet GetUrls(string server, string port, string site, string user, string pass, string empresa);
    }
}
