/*
 * Reads, records and ranks a user's preferred actions, stored in GUSRACTIONPREF, with their
 * executions stored in GUSRACTIONEXEC. Every GetUserActionPref overload ends in the three-argument
 * one. It queries the rows with an execution count, can merge in the default user's rows and
 * filter against the broker's object list, adds the three latest execution dates, and passes the
 * table to GetSortedHotLinks, which tags areas through GetArea and orders rows with CompareRows.
 * SetUserActionPrefMobility and LogActionExecution go through UserActionExists and StartUserAction
 * first, so a GBKACTION row and a preference row exist before they write. The MDI methods keep
 * counters and dates in GUSRACTIONPREF's own columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server
{
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAUserActionPrefServer : SOLRITRAServer, IRMSUserActionPrefServer
    {

        /// <summary>
        /// User code whose preference rows act as defaults for every user. It is also stored in the
        /// result table's ExtendedProperties so CompareRows can tell default rows from the user's
        /// own.
        /// </summary>
        const string DefaultUserName = "$Corpore$Defaults$";

        /// <summary>
        /// Area written to a row whose action prefix has no entry in ProductAreas.
        /// </summary>
        const string UnKnownArea = "UnKnown";

        /// <summary>
        /// Upper bound on the number of entries GetMDIActionList returns.
        /// </summary>
        const int MaxMDIActionList = 20;

        /// <summary>
        /// Created on first use and then reused by the host-client filter and the MDI list.
        /// </summary>
        SOLRITRABrokerModule BrokerModule
        {
            get
            {
                if (_brokerModule == null)
                    _brokerModule = CreateModule<SOLRITRABrokerModule>();

                return _brokerModule;
            }
        }

        private SOLRITRABrokerModule _brokerModule = null;

        /// <summary>
        /// Maps the upper-cased first three characters of an ACTIONID to an area code. Several
        /// prefixes share one area, so their rows sort next to each other in CompareRows.
        /// </summary>
        private Dictionary<string, string> ProductAreas = new Dictionary<string, string>()
                                                                {
                                                                    {"FOP", "REC"}, {"PTO", "REC"} , {"RHU", "REC"},{"PRT", "POR"},{"CMP", "ADM"},{"CTB", "ADM"},
                                                                    {"EST", "ADM"},{"FIN", "ADM"},{"FIS", "ADM"},{"MOV", "ADM"},
                                                                    {"BIB", "EDU"},{"EDU", "EDU"},{"TST", "EDU"},{"CRM", "CRM"},{"GLB", "FER"},
                                                                    {"REL", "FER"},{"RPT", "FER"},{"PRJ", "PRO"},{"LVE", "LIV"}
                                                                };

        /// <summary>
        /// Includes the default user's rows and does no broker filtering.
        /// </summary>
        public DataTable GetUserActionPref(string CodUsuario)
        {
            return GetUserActionPref(CodUsuario, true);
        }

        /// <summary>
        /// Includes the default user's rows and drops those with no matching broker object.
        /// </summary>
        public DataTable GetUserHostClientActionPref(string CodUsuario)
        {
            return GetUserActionPref(CodUsuario, true, true);
        }

		/// <summary>
		/// Fills the row's Area column from the action prefix when it is empty. For example,
		/// ACTIONID "FinSomething" gives prefix "FIN", which maps to "ADM". Math.Min keeps
		/// Substring valid for ids shorter than three characters, such as "AB", which is unmapped
		/// and becomes UnKnownArea.
		/// </summary>
		private string GetArea(DataRow row)
		{
			var area = Convert.ToString(row["Area"]);

			if (String.IsNullOrEmpty(area))
			{
				var action = Convert.ToString(row["ActionId"]);

				var sistema = action.Substring(0, Math.Min(3, action.Length)).ToUpper();

                if (ProductAreas.ContainsKey(sistema))
                {
                    // Informamos a área no resultado
                    row["Area"] = (area = ProductAreas[sistema]);
                }
                else
                {
                    row["Area"] = UnKnownArea;
                }
			}

			return area;
		}
		
		/// <summary>
		/// Comparison for Array.Sort, where a negative result puts Dr1 first. Rows are ordered by
		/// Area ascending, then FIXO descending, then the user's own rows before default-user rows,
		/// then by recency and use.
		/// </summary>
		private int CompareRows(DataRow Dr1, DataRow Dr2)
		{
			int result;
			if (Dr1 == Dr2)
			{
				result = 0;
			}
			else
			{
				if (Dr2 == null)
				{
					result = -1;
				}
				else
				{
					if (Dr1 == null)
					{
						result = 1;
					}
					else
					{
						// Verifica se pertence a mesma área
						string Area1 = Convert.ToString(Dr1["Area"]);
            			string Area2 = Convert.ToString(Dr2["Area"]);
						
						int compareArea = String.Compare(Area1, Area2);

						if (compareArea != 0)
						{
							return compareArea;
						}

						// The arguments are swapped, so FIXO "1" rows sort before "0" rows.
						int nCompare1 = String.Compare(Convert.ToString(Dr2["Fixo"]), Convert.ToString(Dr1["Fixo"]));
						if (nCompare1 != 0)
						{
							result = nCompare1;
						}
						else
						{
							// Reads the marker that GetUserActionPref put on the table's
							// ExtendedProperties, so both rows are assumed to come from that
							// table.
							string DefaultName = Convert.ToString(Dr1.Table.ExtendedProperties["DefaultUserName"]);
							string Username1 = Convert.ToString(Dr1["CODUSUARIO"]);
							string Username2 = Convert.ToString(Dr2["CODUSUARIO"]);
							if (Username1 == DefaultName && Username2 != DefaultName)
							{
								result = 1;
							}
							else
							{
								if (Username2 == DefaultName && Username1 != DefaultName)
								{
									result = -1;
								}
								else
								{
									// Missing dates become DateTime.MinValue, so a row never
									// executed loses every date comparison.
									DateTime UltimoAcesso1 = DateTime.MinValue;
									if (Dr1["ULTIMOACESSO"] != DBNull.Value)
									{
										UltimoAcesso1 = Convert.ToDateTime(Dr1["ULTIMOACESSO"]);
									}
									DateTime PenultimoAcesso1 = DateTime.MinValue;
									if (Dr1["PENULTIMOACESSO"] != DBNull.Value)
									{
										PenultimoAcesso1 = Convert.ToDateTime(Dr1["PENULTIMOACESSO"]);
									}
									DateTime AntePenultimoAcesso1 = DateTime.MinValue;
									if (Dr1["ANTEPENULTIMOACESSO"] != DBNull.Value)
									{
										AntePenultimoAcesso1 = Convert.ToDateTime(Dr1["ANTEPENULTIMOACESSO"]);
									}
									int NumeroAcessos1 = Convert.ToInt32(Dr1["NUMEROACESSOS"]);
									DateTime UltimoAcesso2 = DateTime.MinValue;
									if (Dr2["ULTIMOACESSO"] != DBNull.Value)
									{
										UltimoAcesso2 = Convert.ToDateTime(Dr2["ULTIMOACESSO"]);
									}
									DateTime PenultimoAcesso2 = DateTime.MinValue;
									if (Dr2["PENULTIMOACESSO"] != DBNull.Value)
									{
										PenultimoAcesso2 = Convert.ToDateTime(Dr2["PENULTIMOACESSO"]);
									}
									DateTime AntePenultimoAcesso2 = DateTime.MinValue;
									if (Dr2["ANTEPENULTIMOACESSO"] != DBNull.Value)
									{
										AntePenultimoAcesso2 = Convert.ToDateTime(Dr2["ANTEPENULTIMOACESSO"]);
									}
									int NumeroAcessos2 = Convert.ToInt32(Dr2["NUMEROACESSOS"]);
									// The more recent row wins unless the other one was also used
									// more recently before that and much more often. For example,
									// if Dr1 was last used today and Dr2 yesterday, Dr2 still
									// comes first when its second-last use is newer and it has 60
									// executions against Dr1's 10, because 60 > 10*5.
									if (UltimoAcesso1 > UltimoAcesso2)
									{
										if (PenultimoAcesso2 > PenultimoAcesso1 && NumeroAcessos2 > NumeroAcessos1 * 5 || (AntePenultimoAcesso2 > AntePenultimoAcesso1 && NumeroAcessos2 > NumeroAcessos1 * 25))
										{
											result = 1;
										}
										else
										{
											result = -1;
										}
									}
									else
									{
										if (UltimoAcesso2 > UltimoAcesso1)
										{
											if (PenultimoAcesso1 > PenultimoAcesso2 && NumeroAcessos1 > NumeroAcessos2 * 5 || (AntePenultimoAcesso1 > AntePenultimoAcesso2 && NumeroAcessos1 > NumeroAcessos2 * 25))
											{
												result = -1;
											}
											else
											{
												result = 1;
											}
										}
										else
										{
											// With equal last-access dates the higher count goes
											// first; an equal count also returns 1.
											if (NumeroAcessos1 > NumeroAcessos2)
											{
												result = -1;
											}
											else
											{
												result = 1;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds the Area column that GetArea and CompareRows rely on, so the input table must not
		/// already have one.
		/// </summary>
		private DataTable GetSortedHotLinks(DataTable hotLinks)
		{
			hotLinks.Columns.Add("Area", typeof(string));
			DataRow[] sortedRows = new DataRow[hotLinks.Rows.Count];
			
			for (var i = 0; i < hotLinks.Rows.Count; i++)
			{
				sortedRows[i] = hotLinks.Rows[i];
				GetArea(sortedRows[i]);
			}

			// Sorting an array of the same DataRow objects leaves the source table's row order
			// untouched.
			Array.Sort(sortedRows, new Comparison<DataRow>(CompareRows));

			// Clone copies only the schema, Area included. The values are copied row by row in
			// sorted order, so the returned table is separate from the input.
			var newTable = hotLinks.Clone();

			foreach (var row in sortedRows)
				newTable.Rows.Add(row.ItemArray); 
			
			return newTable;
		}

        public DataTable GetUserActionPref(string CodUsuario, bool LoadDefaultUser)
        {
            return GetUserActionPref(CodUsuario, LoadDefaultUser, false);
        }

        /// <summary>
        /// The security-skip flags are turned off before the queries and restored before sorting.
        /// </summary>
        public DataTable GetUserActionPref(string CodUsuario, bool LoadDefaultUser, bool hostClientEnabled)
        {
            InitServer();

            bool oldSkipSecurity = DBS.SkipSecurity, oldSkipSecurityCollumns = DBS.SkipSecurityCollumns;
            DBS.SkipSecurity = true;
            DBS.SkipSecurityCollumns = true;

            var tableName = "GUSRACTIONPREF";
            // Calcula o número de acessos
            var SelectColumns = @"CODUSUARIO, ACTIONID, FIXO, (SELECT COUNT(*) 
                                                                 FROM GUSRACTIONEXEC (NOLOCK)
                                                                WHERE CODUSUARIO = GUSRACTIONPREF.CODUSUARIO 
                                                                  AND ACTIONID = GUSRACTIONPREF.ACTIONID) AS NUMEROACESSOS";


            DataSet DtSet = new DataSet();

            string sql;
            object[] parms;
            if (LoadDefaultUser)
            {
                // The second SELECT adds the default user's rows only for ACTIONIDs the user has
                // no row for. UNION also removes identical rows.
                sql = String.Format(@"SELECT {0} 
                  FROM	GUSRACTIONPREF (NOLOCK)
                  WHERE	GUSRACTIONPREF.CODUSUARIO = :CODUSUARIO
                  /* AND */
                  UNION
                  SELECT  {0} 
                  FROM	  GUSRACTIONPREF (NOLOCK)
                  WHERE	  GUSRACTIONPREF.CODUSUARIO = :CODUSUARIO2 AND 
		                NOT EXISTS (  SELECT  1
						                        FROM	  GUSRACTIONPREF G (NOLOCK)
						                        WHERE	  G.CODUSUARIO = :CODUSUARIO3
                                    AND   G.ACTIONID = GUSRACTIONPREF.ACTIONID 
                    /* AND */)", SelectColumns);

                // Order matches the placeholders: :CODUSUARIO, then the default user for
                // :CODUSUARIO2, then the user again for :CODUSUARIO3.
                parms = new object[] { CodUsuario, DefaultUserName, CodUsuario };
            }
            else
            {
                sql = String.Format(@"SELECT {0} FROM GUSRACTIONPREF (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO /* AND */", SelectColumns);
                parms = new object[] { CodUsuario };
            }

            DBS.QueryFill(DtSet, tableName, sql, parms);

            var dt = DtSet.Tables[tableName];

			var filteredItems = Enumerable.Empty<BrokerItem>();

			if (hostClientEnabled)
			{
				var allItems = BrokerModule.GetObjectsList(true);
				
				// Walks backwards so that RemoveAt does not shift rows not yet visited.
				for (int i = dt.Rows.Count - 1; i >= 0; i--)
				{
					string actionName = Convert.ToString(dt.Rows[i]["ACTIONID"]);
					
					// Matches the ACTIONID against the broker object Ids, ignoring case.
					filteredItems = allItems.Where(x => x.Id.Equals(actionName, StringComparison.InvariantCultureIgnoreCase));

					if (!filteredItems.Any())
						dt.Rows.RemoveAt(i);
				}
			}
            
            dt.ExtendedProperties.Add("DefaultUserName", DefaultUserName);

            // Added empty and filled per row below. Rows with fewer than three executions keep
            // DBNull in the unfilled columns.
            dt.Columns.Add("ULTIMOACESSO", typeof(DateTime));
            dt.Columns.Add("PENULTIMOACESSO", typeof(DateTime));
            dt.Columns.Add("ANTEPENULTIMOACESSO", typeof(DateTime));


            // Fetches at most three execution dates, newest first: TOP 3 on SQL Server, ROWNUM <=
            // 3 otherwise. Index 0 is the last access, 1 the one before, 2 the one before that.
            sql = String.Format("SELECT {0} DATAEXEC FROM GUSRACTIONEXEC (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO AND ACTIONID = :ACTIONID {1} /* AND */ ORDER BY DATAEXEC DESC", DBS.IsSqlServer ? "TOP 3" : "", DBS.IsSqlServer ? "" : "AND ROWNUM <= 3");
            foreach (DataRow row in dt.Rows)
            {
                // Runs one query per row, using the row's own CODUSUARIO. Merged default rows are
                // therefore dated with the default user's executions.
                var subTable = DBS.QuerySelect("", sql, row["CODUSUARIO"], row["ACTIONID"]);

                if (subTable.Rows.Count >= 1)
                    row["ULTIMOACESSO"] = subTable.Rows[0][0];

                if (subTable.Rows.Count >= 2)
                    row["PENULTIMOACESSO"] = subTable.Rows[1][0];

                if (subTable.Rows.Count >= 3)
                    row["ANTEPENULTIMOACESSO"] = subTable.Rows[2][0];
            }
                        
            DBS.SkipSecurity = oldSkipSecurity;
            DBS.SkipSecurityCollumns = oldSkipSecurityCollumns;

	        var table = GetSortedHotLinks(dt);
	        return table; 
        }

        /// <summary>
        /// Drops everything from the first '?' onwards, so "Action?x=1" becomes "Action". A string
        /// without '?' is returned unchanged.
        /// </summary>
        string ExtractActionName(string action)
        {
            if (action.Contains("?"))
            {
                var tokens = action.Split('?');
                action = tokens[0];
            }
            return action;
        }

        /// <summary>
        /// The preference row is created first when missing, so the UPDATE always has a row to
        /// change. Fixed is stored as 1 or 0.
        /// </summary>
        public void SetUserActionPrefMobility(string CodUsuario, string ActionId, bool Fixed)
        {
            InitServer();
            ActionId = ExtractActionName(ActionId);
            if (!UserActionExists(CodUsuario, ActionId))
                StartUserAction(CodUsuario, ActionId);

            DBS.QueryExec("UPDATE GUSRACTIONPREF SET FIXO = :FIXO,RECMODIFIEDBY = :CODUSUARIO, RECMODIFIEDON = $DATE \r\n\t\t\t\t\t\t\t\t\t\t\tWHERE CODUSUARIO = :CODUSUARIO AND ACTIONID = :ACTIONID",
                        Convert.ToInt32(Fixed), CodUsuario, ActionId);
        }

        /// <summary>
        /// Records one execution row, which is what the NUMEROACESSOS count and the three access
        /// dates in GetUserActionPref are built from. Creates the action and preference rows first
        /// if needed.
        /// </summary>
        public void LogActionExecution(Int32 Coligada, string CodUsuario, string ActionId)
        {
            InitServer();
            ActionId = ExtractActionName(ActionId);
            if (!UserActionExists(CodUsuario, ActionId))
                StartUserAction(CodUsuario, ActionId);

            try
            {
                // DATAEXEC takes the application clock (DateTime.Now), while the REC dates use the
                // database's $DATE.
                DBS.QueryExec(@"INSERT INTO GUSRACTIONEXEC (CODCOLIGADA, CODUSUARIO, ACTIONID, DATAEXEC, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
                        VALUES (:CODCOLIGADA, :CODUSUARIO, :ACTIONID, :DATAEXEC, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)", Coligada, CodUsuario, ActionId, DateTime.Now, CodUsuario, CodUsuario);
            }
            catch (SOLRITRADbKeyException)
            {
                // A SOLRITRADbKeyException from the insert is dropped and the call returns
                // normally.
                return;
            }
        }

        #region MDI
        /// <summary>
        /// Orders by the stored NUMEROACESSOS column that LogMDIActionExecution increments.
        /// </summary>
        public MDIActionExecutionInfo[] GetMDITopActions(string codUsuario)
        {
            InitServer();

            string sql = @"SELECT ACTIONID 
                FROM GUSRACTIONPREF (NOLOCK) 
                WHERE CODUSUARIO = :CODUSUARIO
                ORDER BY NUMEROACESSOS DESC";

            MDIActionExecutionInfo[] retVal = GetMDIActionList(codUsuario, sql);

            return retVal;
        }

        /// <summary>
        /// Orders by the stored ULTIMOACESSO column that LogMDIActionExecution sets.
        /// </summary>
        public MDIActionExecutionInfo[] GetMDILastActions(string codUsuario)
        {
            InitServer();

            string sql = @"SELECT ACTIONID 
                FROM GUSRACTIONPREF (NOLOCK) 
                WHERE CODUSUARIO = :CODUSUARIO
                ORDER BY ULTIMOACESSO DESC";

            MDIActionExecutionInfo[] retVal = GetMDIActionList(codUsuario, sql);

            return retVal;
        }

        /// <summary>
        /// Keeps rows in query order, keeping only those that match a broker object by Id (ignoring
        /// case) and have a non-empty caption. It stops once MaxMDIActionList entries are
        /// collected, so skipped rows do not count toward the limit.
        /// </summary>
        private MDIActionExecutionInfo[] GetMDIActionList(string codUsuario, string sql)
        {
            List<MDIActionExecutionInfo> list = new List<MDIActionExecutionInfo>();

            using (DataTable dt = DBS.QuerySelect("GUSRACTIONPREF", sql, codUsuario))
            {
                if (dt.Rows.Count > 0)
                {
                    // Loaded only when the query returned rows. It is then searched once per row.
                    var allItems = BrokerModule.GetObjectsList(true).OrderBy(c => c.Id);

                    foreach (DataRow dr in dt.Rows)
                    {

                        MDIActionExecutionInfo item = new MDIActionExecutionInfo();
                        item.ActionName = Convert.ToString(dr["ACTIONID"]);

                        var filteredItems = allItems.Where(bitem => bitem.Id.Equals(item.ActionName, StringComparison.InvariantCultureIgnoreCase));

                        if (filteredItems.Any())
                        {
                            var broker = filteredItems.ElementAt(0);

                            item.ActionCaption = broker.Caption;

                            if (!string.IsNullOrEmpty(item.ActionCaption))
                                list.Add(item);
                        }

                        if (list.Count >= MaxMDIActionList)
                        {
                            break;
                        }
                    }
                }
            }

            MDIActionExecutionInfo[] retVal = list.ToArray();

            return retVal;
        }

        /// <summary>
        /// Shifts the three access dates down one slot, stamps the server time as the latest and
        /// adds one to the count. ActionId is used as given, without ExtractActionName, and any
        /// exception is swallowed.
        /// </summary>
        public void LogMDIActionExecution(string CodUsuario, string ActionId)
        {
            InitServer();

            try
            {
                using (DataTable dt = DBS.QuerySelect("GUSRACTIONPREF",
                    @"SELECT CODUSUARIO, ACTIONID, ULTIMOACESSO, PENULTIMOACESSO, ANTEPENULTIMOACESSO, 
                   NUMEROACESSOS, FIXO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON
            FROM GUSRACTIONPREF (NOLOCK)
            WHERE CODUSUARIO = :CODUSUARIO AND ACTIONID = :ACTIONID", CodUsuario, ActionId))
                {
                    DataRow row;

                    if (dt.Rows.Count > 0)
                        row = dt.Rows[0];

                    else
                    {
                        // New row for a first execution: count and FIXO start at 0 and the date
                        // columns at DBNull, so the shift below moves nulls.
                        row = dt.NewRow();
                        row["CODUSUARIO"] = CodUsuario;
                        row["ACTIONID"] = ActionId;
                        row["NUMEROACESSOS"] = 0;
                        row["FIXO"] = 0;
                    }

                    row["ANTEPENULTIMOACESSO"] = row["PENULTIMOACESSO"];
                    row["PENULTIMOACESSO"] = row["ULTIMOACESSO"];

                    row["ULTIMOACESSO"] = DBS.ServerNow();
                    // A null or unconvertible count is read as 0 before the increment.
                    row["NUMEROACESSOS"] = SOLRITRAConvert.ToInt32(row["NUMEROACESSOS"], 0) + 1;

                    // Only a newly created row is still detached; an existing row is already in dt
                    // and is saved as a modification.
                    if (row.RowState == DataRowState.Detached)
                        dt.Rows.Add(row);

                    DBS.QueryUpdateUnSec(dt);
                }
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Creates the preference row with FIXO 0, which SetUserActionPrefMobility can then update.
        /// </summary>
        private void StartUserAction(string CodUsuario, string ActionId)
        {
            ActionId = ExtractActionName(ActionId);
            DBS.QueryExec(@"INSERT INTO GUSRACTIONPREF(CODUSUARIO, ACTIONID, FIXO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
                        VALUES(:CODUSUARIO, :ACTIONID, :FIXO, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)", CodUsuario, ActionId, 0, CodUsuario, CodUsuario);
        }

        /// <summary>
        /// Registers the action in GBKACTION, using its name as the alias too.
        /// </summary>
        private void StartAction(string ActionId, string codUsuario)
        {
            ActionId = ExtractActionName(ActionId);
            DBS.QueryExec(@"INSERT INTO GBKACTION (IDACTION, APELIDO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
                      VALUES (:IDACTION, :APELIDO, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)", ActionId, ActionId, codUsuario, codUsuario);
        }

        /// <summary>
        /// Beyond checking, this has a side effect: it inserts the GBKACTION row when the action is
        /// unknown. Callers can therefore rely on the action existing once it returns.
        /// </summary>
        private bool UserActionExists(string CodUsuario, string ActionId)
        {
            ActionId = ExtractActionName(ActionId);
            if (!ActionExists(ActionId))
                StartAction(ActionId, CodUsuario);

            return Convert.ToInt32(DBS.QueryValue(0, @"SELECT COUNT(*) 
          FROM GUSRACTIONPREF (NOLOCK)
          WHERE CODUSUARIO = :CODUSUARIO AND
          ACTIONID = :ACTIONID
          /* AND */", CodUsuario, ActionId)) != 0;
        }

        private bool ActionExists(string ActionId)
        {
            return Convert.ToInt32(DBS.QueryValue(0, @"SELECT COUNT(*) 
          FROM GBKACTION (NOLOCK)
          WHERE IDACTION = :ACTIONID
          /* AND */", ActionId)) != 0;
        }
    }
}
