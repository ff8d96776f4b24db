/*
 * Reads and saves the configuration of detail actions attached to an action. Each detail action is
 * a GBKDETAILACTION row, with preference rows at three levels: global (GBKDETAILACTIONPREF), per
 * profile (GBKDETAILACTIONPREFPERF) and per user (GBKDETAILACTIONPREFUSR). LoadDetailActions
 * merges the three levels for one user and keeps the most specific row per ID. The Get methods
 * return raw rows for a single level, tagged with SCOPE and SCOPEVALUE. SaveDetailActions takes a
 * DataSet built from such rows together with their row states, and applies deletes, inserts and
 * updates inside one transaction. Every public method calls InitServer before it touches DBS.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib.Utils;

namespace GARMEREL.Lib.Server {

	/// <summary>
	/// Serves both the reading and the saving of detail-action configuration through the shared DBS
	/// connection inherited from SOLRITRAServer.
	/// </summary>
	[SOLRITRAServerInfoAttribute("", "")]
	public class SOLRITRAActionInfServer : SOLRITRAServer, IRMSActionInfServer, IRMSDetailActionConfigServer {
		/// <summary>
		/// Re-run at the start of every public method, so the three DBS switches are set again
		/// before each query.
		/// </summary>
		protected override void InitServer() {
			// The base initialisation runs first, so DBS is prepared before the flags are applied;
			// the null check skips the flags when no DBS is available.
			base.InitServer();
			if (DBS != null) {
				DBS.SkipParser = true;
				DBS.SkipUpperCase = true;
				DBS.SkipSchemaFromProvider = true;
			}
		}

		/// <summary>
		/// Busca os detalhes de uma Action
		/// </summary>
		public List<SOLRITRAActionInf> LoadDetailActions(int codColigada, string codSistema, string codUsuario, string idAction) {
			// Ensures the DBS switches are set before the query below is sent.
			InitServer();

			// The three SELECTs are levels: NIVEL 1 is the global preference, 2 the preference of
			// any profile the user holds in the given coligada and system, and 3 the user's own
			// preference. All three keep only ACTIVE = 'T', so an inactive preference at a higher
			// level does not hide an active one at a lower level.
			string query = " SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, GBKDETAILACTION.ENTRYPARAMETERS,\r\n" +
						   "                             GBKDETAILACTIONPREF.MASTERFIELDS, GBKDETAILACTIONPREF.DETAILFIELDS, GBKDETAILACTION.GROUPNAME,\r\n" +
						   "                             GBKDETAILACTION.GROUPINDEX, GBKDETAILACTION.DETAILTYPE, GBKDETAILACTIONPREF.ACTIVE,\r\n" +
						   "                             GBKDETAILACTIONPREF.REQUIRED, GBKDETAILACTIONPREF.AUTOLOAD, GBKDETAILACTIONPREF.PARAMS, 1 AS NIVEL\r\n" +
						   "                      FROM GBKDETAILACTION (NOLOCK), GBKDETAILACTIONPREF (NOLOCK)\r\n" +
						   "                      WHERE GBKDETAILACTION.ID = GBKDETAILACTIONPREF.ID\r\n" +
						   "                        AND GBKDETAILACTION.IDACTION = :IDACTION\r\n" +
						   "                        AND GBKDETAILACTIONPREF.ACTIVE = :ACTIVE\r\n" +
						   "                      UNION ALL\r\n" +
						   "                      SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, GBKDETAILACTION.ENTRYPARAMETERS,\r\n" +
						   "                             GBKDETAILACTIONPREFPERF.MASTERFIELDS, GBKDETAILACTIONPREFPERF.DETAILFIELDS, GBKDETAILACTION.GROUPNAME,\r\n" +
						   "                             GBKDETAILACTION.GROUPINDEX, GBKDETAILACTION.DETAILTYPE, GBKDETAILACTIONPREFPERF.ACTIVE,\r\n" +
						   "                             GBKDETAILACTIONPREFPERF.REQUIRED, GBKDETAILACTIONPREFPERF.AUTOLOAD, GBKDETAILACTIONPREFPERF.PARAMS, 2 AS NIVEL\r\n" +
						   "                      FROM GBKDETAILACTION (NOLOCK), GBKDETAILACTIONPREFPERF (NOLOCK), GPERFIL (NOLOCK), GUSRPERFIL (NOLOCK)\r\n" +
						   "                      WHERE GBKDETAILACTION.ID = GBKDETAILACTIONPREFPERF.ID\r\n" +
						   "                        AND GBKDETAILACTIONPREFPERF.CODSISTEMA = GPERFIL.CODSISTEMA\r\n" +
						   "                        AND GBKDETAILACTIONPREFPERF.CODPERFIL = GPERFIL.CODPERFIL\r\n" +
						   "                        AND GUSRPERFIL.CODSISTEMA = GBKDETAILACTIONPREFPERF.CODSISTEMA\r\n" +
						   "                        AND GUSRPERFIL.CODPERFIL = GBKDETAILACTIONPREFPERF.CODPERFIL\r\n" +
						   "                        AND GBKDETAILACTION.IDACTION = :IDACTION\r\n" +
						   "                        AND GUSRPERFIL.CODCOLIGADA = :CODCOLIGADA\r\n" +
						   "                        AND GUSRPERFIL.CODUSUARIO = :CODUSUARIO\r\n" +
						   "                        AND GBKDETAILACTIONPREFPERF.ACTIVE = :ACTIVE\r\n" +
						   "                        AND GBKDETAILACTIONPREFPERF.CODSISTEMA = :CODSISTEMA\r\n" +
						   "                      UNION ALL\r\n" +
						   "                      SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, GBKDETAILACTION.ENTRYPARAMETERS,\r\n" +
						   "                             GBKDETAILACTIONPREFUSR.MASTERFIELDS, GBKDETAILACTIONPREFUSR.DETAILFIELDS, GBKDETAILACTION.GROUPNAME,\r\n" +
						   "                             GBKDETAILACTION.GROUPINDEX, GBKDETAILACTION.DETAILTYPE, GBKDETAILACTIONPREFUSR.ACTIVE,\r\n" +
						   "                             GBKDETAILACTIONPREFUSR.REQUIRED, GBKDETAILACTIONPREFUSR.AUTOLOAD, GBKDETAILACTIONPREFUSR.PARAMS, 3 AS NIVEL\r\n" +
						   "                      FROM GBKDETAILACTION (NOLOCK), GBKDETAILACTIONPREFUSR (NOLOCK), GUSUARIO (NOLOCK)\r\n" +
						   "                      WHERE GBKDETAILACTION.ID = GBKDETAILACTIONPREFUSR.ID\r\n" +
						   "                        AND GUSUARIO.CODUSUARIO = GBKDETAILACTIONPREFUSR.CODUSUARIO\r\n" +
						   "                        AND GBKDETAILACTION.IDACTION = :IDACTION\r\n" +
						   "                        AND GBKDETAILACTIONPREFUSR.CODUSUARIO = :CODUSUARIO\r\n" +
						   "                        AND GBKDETAILACTIONPREFUSR.ACTIVE = :ACTIVE";

			// The array lists values in the order in which each distinct parameter name first
			// appears in the SQL (IDACTION, ACTIVE, CODCOLIGADA, CODUSUARIO, CODSISTEMA), and
			// every other method here follows the same rule. Keep this order if the query is
			// edited. The table is disposed when the block ends, after the list has been built.
			using (DataTable dtDetailActions = DBS.QuerySelect("GBKDETAILACTION", query, new object[] { idAction, "T", codColigada, codUsuario, codSistema })) {
				// The sort by ID and then NIVEL descending puts the most specific row of each ID
				// first, followed by its lower levels.
				DataRow[] drsDetailActions = dtDetailActions.Select("", "ID, NIVEL DESC");//ordena de forma a ficar o mais adequado no inicio do array pra fazer o delete dos demais

				// The loop walks backward comparing neighbours and deletes the later row of each
				// equal-ID pair. For ID 7 sorted as [7/3, 7/2, 7/1]: at i=1 it deletes 7/1, and at
				// i=0 it deletes 7/2, so only the NIVEL 3 row survives. With zero or one row the
				// start index is negative and the loop does not run.
				for (int i = drsDetailActions.Length - 2; i >= 0; i--) {
					if (Convert.ToInt32(drsDetailActions[i]["ID"]) == Convert.ToInt32(drsDetailActions[i + 1]["ID"]))
						drsDetailActions[i + 1].Delete();
				}



				// The list is built from the table, not the sorted array, so rows come out in
				// table order and not sorted by ID.
				List<SOLRITRAActionInf> llstDetailActions = new List<SOLRITRAActionInf>();
				foreach (DataRow row in dtDetailActions.Rows) {
					// Rows deleted above are skipped here, whether Delete only marked them or
					// removed them from Rows.
					if (row.RowState != DataRowState.Deleted) {
						SOLRITRAActionInf oActionDetail = new SOLRITRAActionInf();
						oActionDetail.ID = Convert.ToString(row["ID"]);
						oActionDetail.IDAction = Convert.ToString(row["IDACTION"]);
						oActionDetail.IDDetailAction = Convert.ToString(row["IDDETAILACTION"]);
						oActionDetail.EntryParameters = Convert.ToString(row["ENTRYPARAMETERS"]);
						oActionDetail.MasterFields = Convert.ToString(row["MASTERFIELDS"]);
						oActionDetail.DetailFields = Convert.ToString(row["DETAILFIELDS"]);
						oActionDetail.GroupName = Convert.ToString(row["GROUPNAME"]);
						// GroupIndex and Nivel go through SOLRITRAConvert, while the text fields
						// use Convert.ToString, which turns DBNull into an empty string.
						oActionDetail.GroupIndex = SOLRITRAConvert.ToInt32(row["GROUPINDEX"]);
						oActionDetail.DetailType = Convert.ToString(row["DETAILTYPE"]);
						// The flag fields are true only for "T" or "t". Any other value, including
						// DBNull (which becomes an empty string), gives false.
						oActionDetail.Active = String.Compare(Convert.ToString(row["ACTIVE"]), "T", true) == 0;
						oActionDetail.Required = String.Compare(Convert.ToString(row["REQUIRED"]), "T", true) == 0;
						oActionDetail.AutoLoad = String.Compare(Convert.ToString(row["AUTOLOAD"]), "T", true) == 0;
						oActionDetail.Params = Convert.ToString(row["PARAMS"]);
						oActionDetail.Nivel = SOLRITRAConvert.ToInt32(row["NIVEL"]);

						llstDetailActions.Add(oActionDetail);
					}
				}
				return llstDetailActions;
			}
		}

		/// <summary>
		/// Busca os detalhes de uma Action
		/// </summary>
		public DataTable GetDetailActions(string actionName) {
			// Ensures the DBS switches are set before the query below is sent.
			InitServer();

			// Returns every global preference of the action, active or not. SCOPE 'T' and an empty
			// SCOPEVALUE are the markers that SaveDetailActions and DeleteDetailActions read to
			// route the row back to GBKDETAILACTIONPREF. IDINTERNOSCOPE carries the preference
			// table's own IDINTERNO, kept apart from GBKDETAILACTION.IDINTERNO.
			string query =    "SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, GBKDETAILACTION.ENTRYPARAMETERS,\r\n" +
				             "                 GBKDETAILACTIONPREF.MASTERFIELDS, GBKDETAILACTIONPREF.DETAILFIELDS, GBKDETAILACTION.GROUPNAME,\r\n" +
				             "                 GBKDETAILACTION.GROUPINDEX, GBKDETAILACTION.DETAILTYPE, GBKDETAILACTIONPREF.ACTIVE,\r\n" +
				             "                 GBKDETAILACTIONPREF.REQUIRED, GBKDETAILACTIONPREF.AUTOLOAD, GBKDETAILACTIONPREF.PARAMS, \r\n" +
				             "                 GBKDETAILACTION.IDINTERNO, GBKDETAILACTIONPREF.IDINTERNO As IDINTERNOSCOPE, \r\n" +
				             "                 'T' as SCOPE, '' as SCOPEVALUE\r\n" +
				             "          FROM GBKDETAILACTION (NOLOCK), GBKDETAILACTIONPREF (NOLOCK)\r\n" +
				             "          WHERE GBKDETAILACTION.ID = GBKDETAILACTIONPREF.ID\r\n" +
				             "            AND GBKDETAILACTION.IDACTION = :IDACTION";
			// The caller owns and disposes the returned table.
			return DBS.QuerySelect("GBKDETAILACTION", query, new object[] { actionName });
		}

		/// <summary>
		/// Returns one user's preferences for the action, tagged SCOPE 'U' with the user code as
		/// SCOPEVALUE.
		/// </summary>
		public DataTable GetUserDetailActions(string actionName, string codUsuario) {
			InitServer();

			// Because the WHERE clause tests GBKDETAILACTION.IDACTION, preference rows with no
			// matching GBKDETAILACTION row are not returned despite the outer join.
			string query =    "SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, GBKDETAILACTION.ENTRYPARAMETERS,\r\n" +
                             "                 GBKDETAILACTIONPREFUSR.MASTERFIELDS, GBKDETAILACTIONPREFUSR.DETAILFIELDS, GBKDETAILACTION.GROUPNAME,\r\n" +
                             "                 GBKDETAILACTION.GROUPINDEX, GBKDETAILACTION.DETAILTYPE, GBKDETAILACTIONPREFUSR.ACTIVE,\r\n" +
                             "                 GBKDETAILACTIONPREFUSR.REQUIRED, GBKDETAILACTIONPREFUSR.AUTOLOAD, GBKDETAILACTIONPREFUSR.PARAMS, \r\n" +
                             "                 GBKDETAILACTION.IDINTERNO, GBKDETAILACTIONPREFUSR.IDINTERNO As IDINTERNOSCOPE, \r\n" +
                             "                 'U' as SCOPE, GBKDETAILACTIONPREFUSR.CODUSUARIO as SCOPEVALUE\r\n" +
				             "          FROM GBKDETAILACTION (NOLOCK) RIGHT OUTER JOIN GBKDETAILACTIONPREFUSR (NOLOCK)\r\n" +
				             "          ON GBKDETAILACTION.ID = GBKDETAILACTIONPREFUSR.ID\r\n" +
				             "          LEFT OUTER JOIN GUSUARIO (NOLOCK) \r\n" +
				             "          ON GBKDETAILACTIONPREFUSR.CODUSUARIO = GUSUARIO.CODUSUARIO \r\n" +
				             "          WHERE GBKDETAILACTIONPREFUSR.CODUSUARIO = :CODUSUARIO\r\n" +
				             "          AND GBKDETAILACTION.IDACTION = :IDACTION";
			// The values are ordered CODUSUARIO first and IDACTION second, because that is the
			// order in which the names first appear in the SQL.
			return DBS.QuerySelect("GBKDETAILACTION", query, new object[] { codUsuario, actionName });
		}

		/// <summary>
		/// Returns one profile's preferences for the action, tagged SCOPE 'P' with the profile code
		/// as SCOPEVALUE.
		/// </summary>
		public DataTable GetProfileDetailActions(string actionName, string codSistema, string codSistemaEmUso, string codPerfil) {
			InitServer();
			//GBKDETAILACTION.GROUPNAME IN ('Consultas SQL', 'Relatórios') -> Caso encontre relatórios ou consultas no grupo do detalhe da action configurada,
			//é por que trata-se de uma action de Consultas SQL ou Relatórios. Então o GBKDETAILACTIONPREFPERF.CODSISTEMA do detalhe poderá ter sido
			//configurado com o CODSISTEMA do relatório ou da consulta. Sendo assim, possui um filtro especial.
			string query = "SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, GBKDETAILACTION.ENTRYPARAMETERS,\r\n" +
							"                 GBKDETAILACTIONPREFPERF.MASTERFIELDS, GBKDETAILACTIONPREFPERF.DETAILFIELDS, GBKDETAILACTION.GROUPNAME,\r\n" +
							"                 GBKDETAILACTION.GROUPINDEX, GBKDETAILACTION.DETAILTYPE, GBKDETAILACTIONPREFPERF.ACTIVE,\r\n" +
							"                 GBKDETAILACTIONPREFPERF.REQUIRED, GBKDETAILACTIONPREFPERF.AUTOLOAD, GBKDETAILACTIONPREFPERF.PARAMS, \r\n" +
							"                 GBKDETAILACTION.IDINTERNO, GBKDETAILACTIONPREFPERF.IDINTERNO AS IDINTERNOSCOPE,\r\n" +
							"                 'P' as SCOPE, GPERFIL.CODPERFIL as SCOPEVALUE\r\n" +
							"          FROM GBKDETAILACTION (NOLOCK) RIGHT OUTER JOIN GBKDETAILACTIONPREFPERF (NOLOCK)\r\n" +
							"          ON GBKDETAILACTION.ID = GBKDETAILACTIONPREFPERF.ID\r\n" +
							"          JOIN GPERFIL (NOLOCK) \r\n" +
							"          ON GBKDETAILACTIONPREFPERF.CODSISTEMA = GPERFIL.CODSISTEMA\r\n" +
							"          AND GBKDETAILACTIONPREFPERF.CODPERFIL = GPERFIL.CODPERFIL          \r\n" +
							"          AND (GBKDETAILACTIONPREFPERF.CODSISTEMA = :CODSISTEMA\r\n" +
							"               OR (GBKDETAILACTION.GROUPNAME IN ('Consultas SQL', 'Relatórios') AND GBKDETAILACTIONPREFPERF.CODSISTEMA = :CODSISTEMAUSO))\r\n" +
							"          AND GBKDETAILACTIONPREFPERF.CODPERFIL = :CODPERFIL\r\n" +
							"          WHERE GBKDETAILACTION.IDACTION = :IDACTION";
			// The order codSistema, codSistemaEmUso, codPerfil, actionName follows the first
			// appearance of each name in the SQL.
			return DBS.QuerySelect("GBKDETAILACTION", query, new object[] { codSistema, codSistemaEmUso, codPerfil, actionName });
		}

		/*
		 * Favor não remover IDDETAILACTION (configuração de detalhe da action)
		 * Excluir apenas a configuração do detalhe, pois é necessário para futuros erros (como 'invalid action') e atualizações nos IDs
		 */
		public DataTable GetProfileDetailActionsOtherSystems(string actionName, string actionDetail, string codPerfil, string entryParameters) {
			// Lists the profile code, system code and system description of each system where the
			// profile has a preference for this exact action, detail action and entry parameters.
			InitServer();
			// ENTRYPARAMETERS is compared with "=", so when entryParameters is null no row
			// matches.
			string query = "SELECT GBKDETAILACTIONPREFPERF.CODPERFIL, GBKDETAILACTIONPREFPERF.CODSISTEMA, GSISTEMA.DESCRICAO\r\n" +
							"          FROM GBKDETAILACTION (NOLOCK) RIGHT OUTER JOIN GBKDETAILACTIONPREFPERF (NOLOCK)\r\n" +
							"          ON GBKDETAILACTION.ID = GBKDETAILACTIONPREFPERF.ID\r\n" +
							"          JOIN GSISTEMA (NOLOCK) \r\n" +
							"          ON GBKDETAILACTIONPREFPERF.CODSISTEMA = GSISTEMA.CODSISTEMA\r\n" +
							"          AND GBKDETAILACTIONPREFPERF.CODPERFIL = :CODPERFIL\r\n" +
							"          WHERE GBKDETAILACTION.IDACTION = :IDACTION\r\n" +
							"		  AND GBKDETAILACTION.IDDETAILACTION = :IDDETAILACTION\r\n" +
							"		  AND GBKDETAILACTION.ENTRYPARAMETERS = :ENTRYPARAMETERS";
			return DBS.QuerySelect("GBKDETAILACTION", query, new object[] { codPerfil, actionName, actionDetail, entryParameters });
		}


		/// <summary>
		/// Callers pass a DataSet whose first table has the columns returned by the Get methods,
		/// with the row states left unaccepted. Added, Modified and Deleted states are what drive
		/// the writes.
		/// </summary>
		public void SaveDetailActions(DataSet dataSet, string codSistema) {
			InitServer();


			// The transaction opens before the try block. Every write below, including the
			// deletes, is committed or rolled back as one unit.
			DBS.BeginTransaction();

			// These are kept outside the try block so the catch block can name the row that was
			// being saved when the error occurred.
			string idActionAux = string.Empty;
			string idDetailActionAux = string.Empty;

			try {
				// Duplicates must be removed before GetChanges is called below. Rows removed here
				// are neither deleted from nor written to the database.
				AjustaDuplicidade(dataSet);

				// Only the first table of the DataSet is processed.
				DataTable dataTable = dataSet.Tables[0];
				// Apaga as ações
				DeleteDetailActions(dataTable, codSistema);

				// Obtem-se apenas as ações que foram inseridas ou atualizadas
				DataTable actualDataTable = dataTable.GetChanges(DataRowState.Added | DataRowState.Modified);
				// GetChanges returns null when no row is Added or Modified, for example in a save
				// that only deletes.
				if (actualDataTable != null) {
					// Percorre-se todas as ações inseridas ou atualizadas
					foreach (DataRow row in actualDataTable.Rows) {
						// These are refreshed for each row before any write, so an error message
						// refers to the current row.
						idActionAux = Convert.ToString(row["IDACTION"]);
						idDetailActionAux = Convert.ToString(row["IDDETAILACTION"]);

						// Escopo a ser considerado
						string scope = Convert.ToString(row["SCOPE"]);

						// Atualiza ou insere o registro na tabela GBKDETAILACTION
						int idDetailAction = Convert.ToInt32(row["ID"]);
						// The returned ID may differ from the row's ID. It is the ID of the
						// existing GBKDETAILACTION row that was matched, or of a newly generated
						// one, and the scope row must use it.
						idDetailAction = UpdateDetailAction(row, idDetailAction);

						// Atualiza ou insere o registro no escopo adequado
						switch (scope) {
							// A SCOPE outside T, U and P writes only the GBKDETAILACTION row, with
							// no preference row.
							case "T":
								UpdateGlobalDetailAction(row, idDetailAction);
								break;
							case "U":
								UpdateUserDetailAction(row, idDetailAction);
								break;
							case "P":
								// Profile rows are stored under the codSistema passed to the save,
								// not under a value taken from the row.
								UpdateProfileDetailAction(codSistema, row, idDetailAction);
								break;
						}
					}
				}
				// Commit happens only after every row has been written, so a failure on any row
				// undoes the deletes as well.
				DBS.Commit();
			} catch (Exception e) {
				// The rollback runs before the message is inspected, so each of the three exits
				// below leaves no partial save.
				DBS.Rollback();

				//Tratamento de exception pelo de erro chave duplicada
				string sErrorMessage = e.InnerException != null ? e.InnerException.Message : e.Message;
				// A unique-key violation from any table is turned into an application message, and
				// the original exception is not attached.
				if (sErrorMessage.Contains("Cannot insert duplicate key row"))
					throw new SOLRITRAApplicationException("Action já cadastrada em alguns dos escopos, não é permitido duplicação de registros.");

				// These foreign-key messages mean the detail action ID is not present in
				// GBKACTION. The two trace lines record the action pair, and the thrown message is
				// formatted with the detail action ID.
				if ((sErrorMessage.Contains("FOREIGN KEY constraint \"FKGBKDETAILACTIONDET_GBKACTION\"") &&
				     sErrorMessage.Contains("table \"dbo.GBKACTION\", column 'IDACTION'")) ||
				    sErrorMessage.Contains("chave mãe não localizada") ||
				    sErrorMessage.Contains("FOREIGN KEY constraint \"FKGBKDETAILACTION_GBKACTION\"")) {
                    System.Diagnostics.Trace.WriteLine("Erro em Configurar Anexos na action '" + idActionAux + ":' a action anexa '" + idDetailActionAux + "' não existe na tabela GBKACTION.");
                    System.Diagnostics.Trace.WriteLine("Pode faltar a execução do processo 'Atualização de actions cadastradas', ou há um erro de capitalização na anexação da action, caso sua base seja CASE SENSITIVE.");
                    throw new SOLRITRAApplicationException(String.Format(GARMEREL.Lib.Server.Properties.Resources.SLibInvalidAction, idDetailActionAux));
				}
				else {
					// Every other error is rethrown unchanged, with its original stack.
					throw;
				}
			}
		}

		/// <summary>
		/// Ajusta campos que possuem restrição que não se repitam
		/// </summary>
		/// <param name="dataSet"></param>
		private void AjustaDuplicidade(DataSet dataSet) {
			// Holds the IDDETAILACTION values already kept, compared with exact, case-sensitive
			// string equality.
			List<string> lstDetailActions = new List<string>();
			string detailAction = "";

			// The loop walks backward so that Rows.Remove does not shift rows not yet visited. As
			// a result the last row of each value is kept: for [A, B, A], index 2 keeps A, index 1
			// keeps B, and index 0 removes A.
			for (int i = dataSet.Tables[0].Rows.Count - 1; i >= 0; i--) {
				// Deleted rows are skipped because reading their current values would throw. They
				// still reach DeleteDetailActions.
				if (dataSet.Tables[0].Rows[i].RowState != DataRowState.Deleted) {
					detailAction = SOLRITRAConvert.ToString(dataSet.Tables[0].Rows[i]["IDDETAILACTION"]);


					// Values in ALLOWED_MULTIPLE_DETAIL_ACTION are never recorded and never
					// removed, so any number of them pass through.
					if (!SOLRITRAUtils.ALLOWED_MULTIPLE_DETAIL_ACTION.Contains(detailAction) && !lstDetailActions.Contains(detailAction)) {
						lstDetailActions.Add(detailAction);
					} else {
						//Se não estiver naa lista adiciona se não exclui
						if (!SOLRITRAUtils.ALLOWED_MULTIPLE_DETAIL_ACTION.Contains(detailAction)) {
							// Rows.Remove takes the row out of the table entirely instead of
							// marking it Deleted. Its database row, if it has one, is left as it
							// was.
							dataSet.Tables[0].Rows.Remove(dataSet.Tables[0].Rows[i]);
						}
					}
				}
			}
		}







		/// <summary>
		/// Deleta as detalhes de uma action
		/// </summary> 
		private void DeleteDetailActions(DataTable dataTable, string codSistema) {
			// Only rows marked Deleted are read. Their values come from the Original version
			// because the current version of a deleted row cannot be read.
			DataTable deletedDataTable = dataTable.GetChanges(DataRowState.Deleted);
			if (deletedDataTable != null) {
				foreach (DataRow row in deletedDataTable.Rows) {
					// SCOPE picks the preference table. The key is ID alone for global rows, and
					// ID together with SCOPEVALUE (user or profile code) for the others.
					string scope = Convert.ToString(row["SCOPE", DataRowVersion.Original]);
					int id = Convert.ToInt32(row["ID", DataRowVersion.Original]);

					switch (scope) {
						case "T":
							DBS.QueryExec("DELETE FROM GBKDETAILACTIONPREF WHERE ID = :ID", new object[] { id });
							break;
						case "U":
							string codUsuario = Convert.ToString(row["SCOPEVALUE", DataRowVersion.Original]);
							DBS.QueryExec("DELETE FROM GBKDETAILACTIONPREFUSR WHERE ID = :ID And CODUSUARIO = :CODUSUARIO", new object[] { id, codUsuario });
							break;
						case "P":
							string codPerfil = Convert.ToString(row["SCOPEVALUE", DataRowVersion.Original]);
							// The profile delete does not filter on CODSISTEMA, so it removes the
							// profile's row for this ID in every system.
							DBS.QueryExec("DELETE FROM GBKDETAILACTIONPREFPERF WHERE ID = :ID AND CODPERFIL = :CODPERFIL", new object[] { id, codPerfil });
							break;

					}

					// The sum counts the preference rows still left for this ID in all three
					// tables, reusing the single :ID value.
					string queryAux = "SELECT (select count(*) from GBKDETAILACTIONPREFPERF WHERE ID = :ID) + (select count(*) from GBKDETAILACTIONPREFUSR WHERE ID = :ID) + (select count(*) from GBKDETAILACTIONPREF WHERE ID = :ID) TOTAL ";
					// Outside SQL Server, the table-less SELECT is completed with FROM dual.
					if (DBS.IsSqlServer)
						queryAux = Convert.ToString(DBS.QueryValue("", queryAux, new object[] { id }));
					else
						queryAux = Convert.ToString(DBS.QueryValue("", queryAux + " FROM dual", new object[] { id }));
					// The GBKDETAILACTION row is deleted only once no preference of any level
					// refers to it. If ID 7 has a global row and a user row and both are deleted
					// in one save, the first pass counts 1 and keeps the row, and the second pass
					// counts 0 and deletes it.
					if (Convert.ToInt32(queryAux) == 0) {
						DBS.QueryExec("DELETE FROM GBKDETAILACTION WHERE ID = :ID", new object[] { id });
					}
				}
			}
		}




		/// <summary>
		/// Upserts the GBKDETAILACTION row and returns its ID, for SaveDetailActions to use when
		/// writing the scope row.
		/// </summary>
		private int UpdateDetailAction(DataRow row, int id) {
			using (DataTable dataTable = QueryUpdateDetailAction(row, id)) {
				// The primary key is set on ID before changes are applied and the table is passed
				// to QueryUpdate.
				dataTable.PrimaryKey = new[] { dataTable.Columns["ID"] };

				DataRow newRow;
				// No match by ID or by the natural key means a new row is needed. Its ID comes
				// from AutoInc, using the code returned by SOLRITRADataUtils.
				if (dataTable.Rows.Count == 0) {
					newRow = dataTable.NewRow();

					string codigoAutoIncParaGBKDetailAction = SOLRITRADataUtils.GetCodigoAutoIncParaGBKDetailAction(DBS);

					newRow["ID"] = AutoInc.GetNewValue("G", 0, codigoAutoIncParaGBKDetailAction, "GBKDETAILACTION", "ID");
					// IDACTION and IDDETAILACTION are written only on insert, so an existing row
					// keeps its action pair.
					newRow["IDACTION"] = row["IDACTION"];
					newRow["IDDETAILACTION"] = row["IDDETAILACTION"];
				} else
					newRow = dataTable.Rows[0];

				// These fields are overwritten from the saved row on both the insert and the
				// update path.
				newRow["ENTRYPARAMETERS"] = row["ENTRYPARAMETERS"];
				newRow["GROUPNAME"] = row["GROUPNAME"];
				newRow["GROUPINDEX"] = row["GROUPINDEX"];
				newRow["DETAILTYPE"] = row["DETAILTYPE"];
				newRow["IDINTERNO"] = row["IDINTERNO"];

				// A row made by NewRow is Detached until it is added. A row found by the query is
				// already in the table.
				if (newRow.RowState == DataRowState.Detached)
					dataTable.Rows.Add(newRow);

				DBS.QueryUpdate(dataTable);
				// The ID returned is the one written, whether it was generated above or already
				// existed.
				return Convert.ToInt32(newRow["ID"]);
			}
		}

		/// <summary>
		/// Finds the GBKDETAILACTION row either by ID or by the action, detail action and entry
		/// parameters, so a row whose ID matches nothing still reuses an existing record with the
		/// same key.
		/// </summary>
		private DataTable QueryUpdateDetailAction(DataRow row, int id) {
			object idAction = row["IDACTION"];
			object idDetailAction = row["IDDETAILACTION"];
			object entryParameters = row["ENTRYPARAMETERS"];

			string query = "";


			//Get do parametro entryParameters caso exista
			if (entryParameters is DBNull)
				return DBS.QuerySelect("GBKDETAILACTION", "SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, \r\n" +
				                                          "                   GBKDETAILACTION.ENTRYPARAMETERS, GBKDETAILACTION.GROUPNAME, GBKDETAILACTION.GROUPINDEX, \r\n" +
				                                          "                   GBKDETAILACTION.DETAILTYPE, GBKDETAILACTION.IDINTERNO, GBKDETAILACTION.RECCREATEDBY, \r\n" +
				                                          "                   GBKDETAILACTION.RECCREATEDON, GBKDETAILACTION.RECMODIFIEDBY, GBKDETAILACTION.RECMODIFIEDON\r\n" +
				                                          "            FROM GBKDETAILACTION (NOLOCK)\r\n" +
				                                          "            WHERE GBKDETAILACTION.ID = :ID\r\n" +
				                                          "            OR (GBKDETAILACTION.IDACTION = :IDACTION  \r\n" +
				                                          "                and GBKDETAILACTION.IDDETAILACTION = :IDDETAILACTION \r\n" +
				                                          "                and GBKDETAILACTION.ENTRYPARAMETERS is null)\r\n" +
				                                          "                " + query, new object[] { id, idAction, idDetailAction });
			else
				return DBS.QuerySelect("GBKDETAILACTION", "SELECT GBKDETAILACTION.ID, GBKDETAILACTION.IDACTION, GBKDETAILACTION.IDDETAILACTION, \r\n" +
				                                          "                   GBKDETAILACTION.ENTRYPARAMETERS, GBKDETAILACTION.GROUPNAME, GBKDETAILACTION.GROUPINDEX, \r\n" +
				                                          "                   GBKDETAILACTION.DETAILTYPE, GBKDETAILACTION.IDINTERNO, GBKDETAILACTION.RECCREATEDBY, \r\n" +
				                                          "                   GBKDETAILACTION.RECCREATEDON, GBKDETAILACTION.RECMODIFIEDBY, GBKDETAILACTION.RECMODIFIEDON\r\n" +
				                                          "            FROM GBKDETAILACTION (NOLOCK)\r\n" +
				                                          "            WHERE GBKDETAILACTION.ID = :ID\r\n" +
				                                          "            OR (GBKDETAILACTION.IDACTION = :IDACTION  \r\n" +
				                                          "                and GBKDETAILACTION.IDDETAILACTION = :IDDETAILACTION \r\n" +
				                                          "                and GBKDETAILACTION.ENTRYPARAMETERS = :ENTRYPARAMETERS)\r\n" +
				                                          "                " + query, new object[] { id, idAction, idDetailAction, entryParameters });
		}




		/// <summary>
		/// Upserts the single global preference row keyed by ID, copying the flags, fields and
		/// PARAMS from the saved row.
		/// </summary>
		private void UpdateGlobalDetailAction(DataRow row, int id) {
			using (DataTable dataTable = DBS.QuerySelect(
				                             "GBKDETAILACTIONPREF",
				                             "Select GBKDETAILACTIONPREF.REQUIRED, GBKDETAILACTIONPREF.AUTOLOAD, GBKDETAILACTIONPREF.ID, \r\n" +
				                             "                       GBKDETAILACTIONPREF.MASTERFIELDS, GBKDETAILACTIONPREF.DETAILFIELDS, \r\n" +
				                             "                       GBKDETAILACTIONPREF.ACTIVE, GBKDETAILACTIONPREF.IDINTERNO, GBKDETAILACTIONPREF.PARAMS, \r\n" +
				                             "                       GBKDETAILACTIONPREF.RECCREATEDBY, GBKDETAILACTIONPREF.RECCREATEDON, \r\n" +
				                             "                       GBKDETAILACTIONPREF.RECMODIFIEDBY, GBKDETAILACTIONPREF.RECMODIFIEDON\r\n" +
				                             "                From GBKDETAILACTIONPREF (NOLOCK)\r\n" +
				                             "                Where GBKDETAILACTIONPREF.ID = :ID", new object[] { id })) {
				dataTable.PrimaryKey = new[] { dataTable.Columns["ID"] };
				DataRow newRow;
				if (dataTable.Rows.Count == 0) {
					newRow = dataTable.NewRow();
					newRow["ID"] = id;
				} else
					newRow = dataTable.Rows[0];

				newRow["REQUIRED"] = row["REQUIRED"];
				newRow["AUTOLOAD"] = row["AUTOLOAD"];
				newRow["MASTERFIELDS"] = row["MASTERFIELDS"];
				newRow["DETAILFIELDS"] = row["DETAILFIELDS"];
				newRow["ACTIVE"] = row["ACTIVE"];
				// IDINTERNO here comes from IDINTERNOSCOPE, the preference table's own value, not
				// from the GBKDETAILACTION column.
				newRow["IDINTERNO"] = row["IDINTERNOSCOPE"];
				newRow["PARAMS"] = row["PARAMS"];

				if (newRow.RowState == DataRowState.Detached)
					dataTable.Rows.Add(newRow);

				// On both paths the change reaches the database only through this call.
				DBS.QueryUpdate(dataTable);
			}
		}


		/// <summary>
		/// Upserts the user preference keyed by ID and the user code that SCOPEVALUE carries.
		/// </summary>
		private void UpdateUserDetailAction(DataRow row, int id) {
			string codUsuario = Convert.ToString(row["SCOPEVALUE"]);
			using (DataTable dataTable = DBS.QuerySelect(
				                             "GBKDETAILACTIONPREFUSR",
				                             "Select GBKDETAILACTIONPREFUSR.CODUSUARIO,GBKDETAILACTIONPREFUSR.REQUIRED, \r\n" +
				                             "                       GBKDETAILACTIONPREFUSR.AUTOLOAD, GBKDETAILACTIONPREFUSR.ID, \r\n" +
				                             "                       GBKDETAILACTIONPREFUSR.MASTERFIELDS, GBKDETAILACTIONPREFUSR.DETAILFIELDS, \r\n" +
				                             "                       GBKDETAILACTIONPREFUSR.ACTIVE, GBKDETAILACTIONPREFUSR.IDINTERNO, \r\n" +
				                             "                       GBKDETAILACTIONPREFUSR.PARAMS, GBKDETAILACTIONPREFUSR.RECCREATEDBY, \r\n" +
				                             "                       GBKDETAILACTIONPREFUSR.RECCREATEDON, GBKDETAILACTIONPREFUSR.RECMODIFIEDBY, \r\n" +
				                             "                       GBKDETAILACTIONPREFUSR.RECMODIFIEDON\r\n" +
				                             "                From GBKDETAILACTIONPREFUSR (NOLOCK)\r\n" +
				                             "                Where GBKDETAILACTIONPREFUSR.ID = :ID\r\n" +
				                             "                  And GBKDETAILACTIONPREFUSR.CODUSUARIO = :CODUSUARIO", new object[] { id, codUsuario })) {
				// The composite key matches the WHERE clause, so the query returns at most the one
				// row updated below.
				dataTable.PrimaryKey = new[] { dataTable.Columns["ID"], dataTable.Columns["CODUSUARIO"] };
				DataRow newRow;
				if (dataTable.Rows.Count == 0) {
					newRow = dataTable.NewRow();
					newRow["ID"] = id;
					newRow["CODUSUARIO"] = codUsuario;
				} else
					newRow = dataTable.Rows[0];

				newRow["REQUIRED"] = row["REQUIRED"];
				newRow["AUTOLOAD"] = row["AUTOLOAD"];
				newRow["MASTERFIELDS"] = row["MASTERFIELDS"];
				newRow["DETAILFIELDS"] = row["DETAILFIELDS"];
				newRow["ACTIVE"] = row["ACTIVE"];
				newRow["IDINTERNO"] = row["IDINTERNOSCOPE"];
				newRow["PARAMS"] = row["PARAMS"];

				if (newRow.RowState == DataRowState.Detached)
					dataTable.Rows.Add(newRow);

				DBS.QueryUpdate(dataTable);
			}
		}

		/// <summary>
		/// Writes a profile preference. The query loads the profile's rows for this ID in every
		/// system, and Find then looks for the row of codSistema.
		/// </summary>
		private void UpdateProfileDetailAction(string codSistema, DataRow row, int id) {
			string codPerfil = Convert.ToString(row["SCOPEVALUE"]);
			using (DataTable dataTable = DBS.QuerySelect(
				                             "GBKDETAILACTIONPREFPERF",
				                             "Select   GBKDETAILACTIONPREFPERF.CODSISTEMA, GBKDETAILACTIONPREFPERF.CODPERFIL, \r\n" +
				                             "                         GBKDETAILACTIONPREFPERF.REQUIRED, GBKDETAILACTIONPREFPERF.AUTOLOAD, \r\n" +
				                             "                         GBKDETAILACTIONPREFPERF.ID, GBKDETAILACTIONPREFPERF.MASTERFIELDS, \r\n" +
				                             "                         GBKDETAILACTIONPREFPERF.DETAILFIELDS, GBKDETAILACTIONPREFPERF.ACTIVE, \r\n" +
				                             "                         GBKDETAILACTIONPREFPERF.IDINTERNO, GBKDETAILACTIONPREFPERF.PARAMS, \r\n" +
				                             "                         GBKDETAILACTIONPREFPERF.RECCREATEDBY, GBKDETAILACTIONPREFPERF.RECCREATEDON, \r\n" +
				                             "                         GBKDETAILACTIONPREFPERF.RECMODIFIEDBY, GBKDETAILACTIONPREFPERF.RECMODIFIEDON\r\n" +
				                             "                From GBKDETAILACTIONPREFPERF (NOLOCK)\r\n" +
				                             "                Where GBKDETAILACTIONPREFPERF.ID = :ID\r\n" +
				                             "                  And GBKDETAILACTIONPREFPERF.CODPERFIL = :CODPERFIL", new object[] { id, codPerfil })) {
				dataTable.PrimaryKey = new[] { dataTable.Columns["ID"], dataTable.Columns["CODSISTEMA"], dataTable.Columns["CODPERFIL"] };
				// When the profile has no row for codSistema, a new one is inserted and rows of
				// other systems are not touched. If the profile has rows for systems S1 and S2,
				// saving with S3 adds an S3 row.
				if (dataTable.Rows.Find(new object[] { id, codSistema, codPerfil }) == null) {
					DataRow newRow = dataTable.NewRow();
					newRow["ID"] = id;
					newRow["CODPERFIL"] = codPerfil;
					newRow["CODSISTEMA"] = codSistema;
					newRow["REQUIRED"] = row["REQUIRED"];
					newRow["AUTOLOAD"] = row["AUTOLOAD"];
					newRow["MASTERFIELDS"] = row["MASTERFIELDS"];
					newRow["DETAILFIELDS"] = row["DETAILFIELDS"];
					newRow["ACTIVE"] = row["ACTIVE"];
					newRow["IDINTERNO"] = row["IDINTERNOSCOPE"];
					newRow["PARAMS"] = row["PARAMS"];

					if (newRow.RowState == DataRowState.Detached)
						dataTable.Rows.Add(newRow);
				} else {
					// When codSistema is found, every loaded row is updated. Saving the same
					// example with S1 therefore also overwrites the S2 row.
					for (int i = 0; i < dataTable.Rows.Count; i++) {
						dataTable.Rows[i]["REQUIRED"] = row["REQUIRED"];
						dataTable.Rows[i]["AUTOLOAD"] = row["AUTOLOAD"];
						dataTable.Rows[i]["MASTERFIELDS"] = row["MASTERFIELDS"];
						dataTable.Rows[i]["DETAILFIELDS"] = row["DETAILFIELDS"];
						dataTable.Rows[i]["ACTIVE"] = row["ACTIVE"];
						dataTable.Rows[i]["IDINTERNO"] = row["IDINTERNOSCOPE"];
						dataTable.Rows[i]["PARAMS"] = row["PARAMS"];
					}
				}

				// The insert or updates are written in one call, inside the transaction opened by
				// SaveDetailActions.
				DBS.QueryUpdate(dataTable);
			}
		}
	}
}
