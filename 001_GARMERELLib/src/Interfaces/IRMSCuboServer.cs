/*
 * Defines a cube access contract, published through WCF and as an ASMX service conforming to Basic
 * Profile 1.1. For a cube id, callers can ask whether a password is needed, verify a password,
 * list parameters derived from SQL, and fetch the cube content as bytes.
 */
using System;
using System.Collections;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib.Interfaces
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    [WebService(Namespace = "http://www.valrelin.com/")]
    public interface IRMSCuboServer : IRMSServer, IDisposable
    {
        [WebMethod, OperationContract]
        bool RequiresAuth(int idCubo);

        [WebMethod, OperationContract]
        bool AuthAccess(int idCubo, string password);

        /// <summary>
        /// ArrayList is non-generic, so callers must cast each element themselves.
        /// </summary>
        [WebMethod, OperationContract]
        ArrayList GetCubeParams(int idCubo, string SQL);

        [WebMethod, OperationContract]
        byte[] GetCubeBytes(SOLRITRAContext context, int idCubo, string parms, bool refresh);
    }
}
