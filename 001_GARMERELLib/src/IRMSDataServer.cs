/*
 * Declares the data server contract for record-oriented forms. It covers reading a schema, reading
 * a filtered view (optionally limited by startRecord and maxRecords), reading one record by
 * primary key values, saving a DataSet back, and serving lookup views, values and options. Each
 * read takes either a SOLRITRAContext with an ownerData object or one event-args object. The
 * Context property and ApplyExternalEnvironmentSecurity take no per-call context argument.
 * Overloads that share a C# name get distinct MessageName and OperationContract Name values.
 */
using System;
using System.Collections;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.ServiceModel;
using System.Web.Services;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1, EmitConformanceClaims = true, Namespace = "http://www.valrelin.com/")]
    public interface IRMSDataServer : IRMSServer
    {
        /// <summary>
        /// Contexto corrente
        /// </summary>
        SOLRITRAContext Context { get; set; }

        /// <summary>
        /// Aplicar segurança externa
        /// </summary>
        /// <param name="value"></param>
        [OperationContract]
        void ApplyExternalEnvironmentSecurity(bool value);

        /// <summary>
        /// Returns its result through an out parameter instead of a return value.
        /// </summary>
        [WebMethod]
        [OperationContract]
        void GetDataSet(out DataSet ds);

        [WebMethod]
        [OperationContract]
        DataSet ReadSchema(SOLRITRAContext context, Object ownerData);

        [WebMethod]
        [OperationContract]
        DataSet ReadView(SOLRITRAContext context, Object[] filter, Object ownerData);

        /// <summary>
        /// startRecord and maxRecords limit the view to one slice of rows, which the plain ReadView
        /// overload cannot do.
        /// </summary>
        [WebMethod(MessageName = "ReadViewWithLimit")]
        [OperationContract(Name = "ReadViewWithLimit")]
        DataSet ReadView(SOLRITRAContext context, Object[] filter, int startRecord, int maxRecords, Object ownerData);

        [WebMethod(MessageName = "ReadViewApi")]
        [OperationContract(Name = "ReadViewApi")]
        DataSet ReadView(ReadViewEventArgs args);

        [WebMethod]
        [OperationContract]
        DataSet ReadRecord(SOLRITRAContext context, object[] pk, Object ownerData);

        [WebMethod(MessageName = "ReadRecordApi")]
        [OperationContract(Name = "ReadRecordApi")]
        DataSet ReadRecord(ReadRecordEventArgs args);

        /// <summary>
        /// dataSet is passed by ref, so an implementation can hand a changed DataSet back through
        /// the same argument, apart from the int result.
        /// </summary>
        [WebMethod]
        [OperationContract]
        int SaveRecord(SOLRITRAContext context, ref DataSet dataSet, Object ownerData);

        [WebMethod(MessageName = "ReadLookupView1")]
        [OperationContract(Name = "ReadLookupView1")]
        DataSet ReadLookupView(SOLRITRAContext context, Object[] filter, Object ownerData);

        [WebMethod]
        [OperationContract]
        object[] ReadLookupValues(ReadLookupValuesEventArgs args);

        [WebMethod]
        [OperationContract]
        Hashtable GetLookupOptions(SOLRITRAContext context, object ownerData);

        /// <summary>
        /// The SkippingSecurity pair takes the same arguments as ReadRecord and SaveRecord. The
        /// implementation decides what security step is left out.
        /// </summary>
        [WebMethod]
        [OperationContract]
        DataSet ReadRecordSkippingSecurity(SOLRITRAContext context, object[] pk, Object ownerData);

        [WebMethod]
        [OperationContract]
        int SaveRecordSkippingSecurity(SOLRITRAContext context, ref DataSet dataSet, Object ownerData);

        /// <summary>
        /// Counts records for the same context, filter and ownerData arguments that ReadView takes,
        /// which a caller needs to size pages for ReadViewWithLimit.
        /// </summary>
        [WebMethod]
        [OperationContract]
        int GetTotalRecords(SOLRITRAContext context, Object[] filter, Object ownerData);
    }
}
