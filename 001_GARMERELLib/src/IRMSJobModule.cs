/*
 * WCF contract for the job module, extending IRMSModule with three operations that move job
 * execution records to a historic table, by query batch, by DataTable batch or by single record,
 * each returning an int, plus queries for the idlest job hours.
 */
using System.Runtime.Caching;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.Web.Services;
using GARMEREL.Lib.Monitoring.Tracklog;
using Microsoft.Extensions.DependencyInjection;

namespace GARMEREL.Lib
{
    /// <summary>
    /// Interface do módulo de jobs.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSJobModule : IRMSModule
    {
        [OperationContract]
        int MoveJobExecutionsToHistoricTableQueryBatch();

        [OperationContract]
        int MoveJobExecutionsToHistoricTableDataTableBatch();

        [OperationContract]
        int MoveJobExecutionsToHistoricTableQuerySingleRecord();

        [OperationContract]
        (string NolockClause, string AndClause) NolockAndCondition();

        [OperationContract]
        IEnumerable<int> GetCachedIdlestsJobsHours(int qtyReturn, int historicDays);

        [OperationContract]
        IEnumerable<int> GetIdlestsJobsHours(int qtyReturn, int historicDays);

        /// <summary>
        /// Takes the same qtyReturn and historicDays as GetCachedIdlestsJobsHours, together with
        /// the hour to remove.
        /// </summary>
        [OperationContract]
        bool RemoveHourFromCache(int qtyReturn, int historicDays, int hour);
    }
}
