using System.Collections;
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    //Interface que representa as funcionalidades para envio e recepção de datareader, datatable, e dataset, via Delta e FastSerialization específica.
    [WebServiceBinding(Namespace = SOLRITRAConstants.NameSpaceValrelin, ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true)]
    [WebService(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    [ServiceContract(Namespace = SOLRITRAConstants.NameSpaceValrelin)]
    public interface IRMSAlertServer : IRMSServerAutoRegister
    {
        [WebMethod]
        [OperationContract]
        Hashtable GetUserAlerts(string userID);
        [WebMethod]
        [OperationContract]
        DataSet GetData();
        [WebMethod]
        [OperationContract]
        void SetData(DataSet dataSet);
    }
}
