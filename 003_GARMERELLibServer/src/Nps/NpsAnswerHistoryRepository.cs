/*
 * Reads and writes rows of the GNPSANSWERHISTORY table. GetLastAnswerDateAsync turns each filter
 * that is set on the query into a named parameter and an AND-joined condition. It then orders the
 * rows by date, newest first, and reads one row, so it yields the newest answer date, or null when
 * nothing matches. Add inserts one row, binding the entity's properties by name. Both methods call
 * InitServer before using DBS.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Totvs.Snowden.Nps;
using Dapper;
using GARMEREL.Lib.Data.ORM.Utils;
using System.Text;

namespace GARMEREL.Lib.Server.Nps
{
    /// <summary>
    /// Specialized in getting the last answer history
    /// </summary>
    [SOLRITRAServerInfo("", "")]
    public class NpsAnswerHistoryRepository : SOLRITRAServer, INpsAnswerHistoryRepository
    {
        private const string TABLE_NAME = "GNPSANSWERHISTORY";
        private const string PRODUCT_NAME = "PRODUCTNAME";
        private const string CUSTOMER_TOTVS_ID = "TOTVSCLIENTID";
        private const string USER_ID = "USERID";
        private const string LAST_ANSWER_DATE = "LASTANSWERDATE";

        public async Task<DateTime?> GetLastAnswerDateAsync(NpsAnswerHistoryQuery query)
        {
            InitServer();

            // Only an empty product line or "GARMEREL" is accepted; any other value throws before
            // any SQL is built.
            if (!string.IsNullOrEmpty(query.ProductLineEqualsTo) && query.ProductLineEqualsTo != "GARMEREL")
            {
                throw new InvalidOperationException(Properties.Resources.HistoryFilterAvailableLocallyOnlyRMLine);
            }

            // WHERE ...clause
            List<string> where = new();
            // Holds each value under the name returned by AddNewParameterAndNameIt; this same
            // dictionary is handed to SelectPaged and to the query.
            Dictionary<string, object> parameters = new();

            if (!string.IsNullOrEmpty(query.ProductNameEqualsTo))
            {
                string prodName = parameters.AddNewParameterAndNameIt(PRODUCT_NAME, query.ProductNameEqualsTo, DBS.Dialect);
                where.Add($"{PRODUCT_NAME} = {prodName}");
            }

            if (!string.IsNullOrEmpty(query.CustomerTotvsIdEqualsTo))
            {
                string totvsId = parameters.AddNewParameterAndNameIt(CUSTOMER_TOTVS_ID, query.CustomerTotvsIdEqualsTo, DBS.Dialect);
                where.Add($"{CUSTOMER_TOTVS_ID} = {totvsId}");
            }

            if (!string.IsNullOrEmpty(query.UserIdEqualsTo))
            {
                string userId = parameters.AddNewParameterAndNameIt(USER_ID, query.UserIdEqualsTo, DBS.Dialect);
                where.Add($"{USER_ID} = {userId}");
            }

            // The exclusion list is resolved to product names through the configuration
            // repository; if that yields no names, no NOT IN condition is added, so nothing is
            // excluded.
            if (query.ProductNameNotIn != null)
            {
                using var configRepository = SOLRITRABroker.CreateServer<INpsConfigurationRepository>("NpsConfigurationRepository");

                var excludeProductNames = (await configRepository.GetAllAsync(query.ProductNameNotIn).ConfigureAwait(false))
                                                                    .Select(x => x.ProductName)
                                                                    .ToArray();
                if (excludeProductNames.Any())
                {
                    string prodNameNotIn = parameters.AddNewParameterAndNameIt(PRODUCT_NAME, excludeProductNames, DBS.Dialect);
                    where.Add($"{PRODUCT_NAME} NOT IN {prodNameNotIn}");
                }
            }

            // Example: product name and user id set gives " WHERE PRODUCTNAME = p1 AND USERID =
            // p2"; with no filters there is no WHERE, so the newest date in the whole table is
            // returned.
            string whereClause = where.Any() ? " WHERE " + string.Join(" AND ", where) : string.Empty;
            string sqlBase = $"select {LAST_ANSWER_DATE} from {TABLE_NAME} {DBS.Dialect.NoLockStatment} {whereClause} order by {LAST_ANSWER_DATE} desc";
            string sqlFinal = DBS.SqlBuilder.SelectPaged(sqlBase, 1, 1, parameters);

            // QuerySingleOrDefault gives null for DateTime? when no row matches; the query runs
            // synchronously despite the async signature.
            return DBS.Connection.QuerySingleOrDefault<DateTime?>(sqlFinal, parameters);
        }

        public Task Add(NpsAnswerHistory entity)
        {
            StringBuilder sb = new();
            InitServer();

            sb.Append($"INSERT INTO {TABLE_NAME} ");
            sb.Append($"( {PRODUCT_NAME}, {CUSTOMER_TOTVS_ID}, {USER_ID}, {LAST_ANSWER_DATE} ) ");
            // The placeholder names come from nameof, so with an "@" prefix they read
            // "@ProductName" and so on. Dapper binds them to the entity's properties of the same
            // names, and TotvsClientId feeds the TOTVSCLIENTID column.
            sb.Append(String.Format("VALUES ({0}{1}, {2}{3}, {4}{5}, {6}{7})", 
                                            DBS.Dialect.ParameterPrefix, 
                                            nameof(entity.ProductName),
                                            DBS.Dialect.ParameterPrefix, 
                                            nameof(entity.TotvsClientId),
                                            DBS.Dialect.ParameterPrefix, 
                                            nameof(entity.UserId),
                                            DBS.Dialect.ParameterPrefix, 
                                            nameof(entity.LastAnswerDate)           ) );
            
            DBS.Connection.Execute(sb.ToString(), entity);

            // The insert has already run synchronously, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
