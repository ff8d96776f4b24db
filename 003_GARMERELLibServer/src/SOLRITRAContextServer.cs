/*
 * Answers session-context questions against the database: for each context property (company,
 * branch, project, course type, user type and others) it builds a SQL option list, and from those
 * lists it checks and describes the values a context holds. GetPropertyOptions is the single
 * dispatch point, mapping a property name to one private builder that returns a DataSet whose
 * "Options" table is keyed on its first column and shows a display text in its second.
 * GetPropertiesOptions, GetCurrentContextStr and InternalGetPropertiesSummary all read those
 * tables, and summaries for non-web contexts go through a static five-minute cache shared by every
 * instance. Other methods read and write the user's last company and last full context, list
 * permitted systems, and run the SOLRITRACrcSecurity checks for a newly chosen company, with most
 * entry points calling InitServer before they query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Xml.Serialization;
using System.Linq;

using GARMEREL.Lib;
using GARMEREL.Lib.Server.CrcBase;
using GARMEREL.Lib.Server.Properties;
using GARMEREL.Lib.Configuration;
using GARMEREL.Lib.Data.ORM;
using GARMEREL.Lib.Data.ORM.Utils;
using GARMEREL.Lib.GModulo;

namespace GARMEREL.Lib.Server
{

	/// <summary>
	/// Serves the context options and stored context through DBS, which the base SOLRITRAServer
	/// provides; the class keeps no instance state of its own, so the only state shared between
	/// calls is the static cache below.
	/// </summary>
	[SOLRITRAServerInfoAttribute("", "")]
	public class SOLRITRAContextServer : SOLRITRAServer, IRMSContextServer, IRMSServerAutoRegister
	{
        /// <summary>
        /// Static, so one cache serves every instance; entries expire after five minutes and are
        /// kept apart per database, so two databases never share a summary even when their keys
        /// match.
        /// </summary>
        private static GARMEREL.Lib.Cache.IRMSCacheService ContextPropertiesCache = GARMEREL.Lib.Cache.CacheService.CreateTimedCache(typeof(SOLRITRAContextServer), "ContextPropertiesCache", TimeSpan.FromMinutes(5), false, GARMEREL.Lib.Cache.CacheIsolation.IsolatedByDataBase, true);

		/// <summary>
		/// Called again by almost every public method and by each option builder, so the two DBS
		/// flags are set again after base.InitServer on every query path.
		/// </summary>
		protected override void InitServer()
		{
			base.InitServer();

			// Set after the base call so that these values are the ones in force, whatever the
			// base initialization leaves on DBS.
			DBS.SkipSchemaFromProvider = true;
			DBS.SkipParser = true;
		}

		/// <summary>
		/// Produces one table per requested property, named after the DTO's Name, so the caller can
		/// look each list up by that name; properties with no builder return null and add no table,
		/// so the result can hold fewer tables than the input list.
		/// </summary>
		public DataSet GetPropertiesOptions(SOLRITRAContext context, List<ContextPropsDto> listContextPropsDto)
		{
			DataSet ds = new DataSet();

			foreach (ContextPropsDto contextProp in listContextPropsDto)
			{
				// Looks the builder up by Info.Name, while the table added below is named after
				// Name; the two can differ.
				DataSet dsSource = GetPropertyOptions(context, contextProp.Info.Name, contextProp.Module);
				if (dsSource != null)
				{
					DataTable tblSource = new DataTable();
					// The copy is needed because a DataTable already owned by dsSource cannot be
					// added to a second DataSet; two DTOs with the same Name would clash here, as
					// DataTableCollection rejects duplicate table names.
					tblSource = dsSource.Tables[0].Copy();
					tblSource.TableName = contextProp.Name;
					ds.Tables.Add(tblSource);
				}
			}
			return ds;
		}

		/// <summary>
		/// Returns the option list for one context property, or null for any name not matched
		/// below; "DataSistema", for example, falls to default, which is why it never appears in
		/// the outputs of the two context-string methods.
		/// </summary>
		public DataSet GetPropertyOptions(SOLRITRAContext context, string propertyName, string module)
        {
            // Lower-casing makes the match case-insensitive, so "CodColigada" and "CODCOLIGADA"
            // both reach the company builder.
            switch (propertyName.ToLower())
            {
                // Only the company and branch lists depend on the module; every other builder
                // reads the context alone.
                case "codcoligada": return GetColigadaOptions(context, module);
                case "codlocprt": return GetLocPrtOptions(context);
                case "codunidadebib": return GetUnidadeBibOptions(context);
                case "codtipocurso": return GetTipoCursoOptions(context);

                case "idprj": return GetPrjOptions(context);
                case "codfilial": return GetFilialOptions(context, module);

                case "edutipousr": return GetTipoUsrOption(context);
                case "rhtipousr": return GetRhTipoUsrOptions(context);

                case "chapafuncionario": return GetChapaOptions(context);
                case "codigoexterno": return GetCodExternoOptions(context);

                case "exerciciofiscal": return GetExercicioFiscal(context);
                default: return null;
            }
        }

		/// <summary>
		/// Returns the CGC column of the given company as text; string.Empty is handed to
		/// QueryValue as its fallback argument.
		/// </summary>
		public string GetCNPJ(int codColigada)
		{
			InitServer();
			return DBS.QueryValue(string.Empty, "SELECT CGC FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA = :1", codColigada).ToString();
		}

		/// <summary>
		/// Runs both checks in order, company data first and then this user's permissions; the
		/// first that fails throws ApplicationException, so a bad company row stops the permission
		/// check from running.
		/// </summary>
		public void CheckCRCNewCol(SOLRITRAContext context, int NewCodColigada)
		{
			SOLRITRACrcSecurity crcBase = new SOLRITRACrcSecurity();
			InitServer();

			// Check the CGC Validation
			this.CheckCRCGColigada(crcBase, NewCodColigada);

			// Check the system permissions
			this.CheckCRCGPermis(crcBase, NewCodColigada, context);
		}

		/// <summary>
		/// Collects every GPERMIS row of this user in the company that fails CheckCRCUsrPermis and
		/// reports them all in one exception instead of stopping at the first.
		/// </summary>
		private void CheckCRCGPermis(SOLRITRACrcSecurity crcBase, int CodColigada, SOLRITRAContext context)
		{
			using (DataSet ds = new DataSet())
			{
				string permisSql =
					@"SELECT CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR, CONTROLE, CRIARELAT
                       FROM GPERMIS (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO";
				DBS.QueryFill(ds, "GPERMIS", permisSql, CodColigada, context.CodUsuario);

				StringBuilder SystemList = new StringBuilder();
				foreach (DataRow row in ds.Tables["GPERMIS"].Rows)
				{
					// A failing row costs one more query, to turn its CODSISTEMA into a system
					// name for the message.
					if (!crcBase.CheckCRCUsrPermis(row))
					{
						// Comma-joins the names: two failing systems named A and B give "A, B"
						// inside the resource message.
						if (SystemList.Length > 0)
							SystemList.Append(", ");

						SystemList.Append(DBS.QueryValue(string.Empty, "SELECT NOMESISTEMA FROM GSISTEMA (NOLOCK) WHERE CODSISTEMA = :CODSISTEMA", Convert.ToString(row["CODSISTEMA"])));
					}
				}

				// No rows, or no failing rows, leaves the builder empty and the method returns
				// without throwing.
				if (SystemList.Length > 0)
					throw new ApplicationException(string.Format(Resources.SLibInvalidCRCGPermis, SystemList.ToString()));
			}
		}

		/// <summary>
		/// The whole GCOLIGADA row set for the code is handed to CheckCRCColig, which decides
		/// validity; a false result throws with a fixed resource message.
		/// </summary>
		private void CheckCRCGColigada(SOLRITRACrcSecurity crcBase, int CodColigada)
		{
			string sqlQuery =
					@"SELECT CODCOLIGADA, NOMEFANTASIA, CGC, NOME, INSCRICAOESTADUAL, TELEFONE, FAX, EMAIL, RUA, NUMERO,
                            COMPLEMENTO, BAIRRO, CIDADE, ESTADO, PAIS, CEP, CONTROLACGC, CONTROLE1, CONTROLE2, CONTROLE3,
                            IDIMAGEM, PRODUTORRURAL, ATIVO, CODEXTERNO, IMPORTADA, DATALIMITELICENCAS
                     FROM GCOLIGADA (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA";

			using (DataTable dt = DBS.QuerySelect("GCOLIGADA", sqlQuery, CodColigada))
			{
				if (!crcBase.CheckCRCColig(dt))
					throw new ApplicationException(Resources.SLibInvalidCRCGColigada);
			}
		}

		/// <summary>
		/// Builds "Name:value" pairs joined by ";" for each property that has an option list,
		/// replacing any value missing from its list with "-1".
		/// </summary>
		public string GetCurrentContextStr(SOLRITRAContext context, string Module)
		{
			string strCurrentContext = string.Empty;
			// The same twelve names as InternalGetPropertiesSummary, and each must be a public
			// property of the context's runtime type, because it is read through reflection below.
			string[] currentContextProps = ("CodColigada;CodLocPrt;IdPrj;CodFilial;CodUnidadeBib;CodTipoCurso;EduTipoUsr;RhTipoUsr;ChapaFuncionario;CodigoExterno;ExercicioFiscal;DataSistema").Split(';');
			foreach (string item in currentContextProps)
			{
				using (DataSet ds = GetPropertyOptions(context, item, Module))
				{
					PropertyInfo propInfo = context.GetType().GetProperty(item);
					// Convert.ToString gives the key text, e.g. CodColigada 1 becomes "1", which
					// Rows.Find then looks up in the Options table's primary key.
					string strValue = Convert.ToString(propInfo.GetValue(context, null));
					var dataPropertName = context.GetPropertyInfo(item).Split(';')[0];

					if (ds != null)
					{
						DataTable dtTable = ds.Tables["Options"];
						// Find needs the primary key the builders set on the first column; a value
						// that matches no key yields null.
						DataRow dr = dtTable.Rows.Find(strValue);

						if (dr != null)
						{
							strValue = strValue.ToString();
						}
						else
						{
							// Example: CodColigada 1 present and CodFilial 3 absent produce
							// "CodColigada:1;CodFilial:-1;" before the trim below.
							strValue = "-1";
						}

						strCurrentContext += item + ":" + strValue + ";";
					}
				}
			}
			// Drops the trailing ";" added after the last pair; with no pairs at all the empty
			// string is returned.
			return !string.IsNullOrEmpty(strCurrentContext) ? strCurrentContext.Substring(0, strCurrentContext.Length - 1) : string.Empty;
		}

		/// <summary>
		/// Web contexts always get a freshly built summary; other contexts share cached results for
		/// five minutes under a key formed from the context's string form and the module.
		/// </summary>
		public DataSet GetPropertiesSummary(SOLRITRAContext context, string Module)
		{
            if (context != null && context.Environment == SOLRITRAEnvironment.Web)
                return InternalGetPropertiesSummary(context, Module)?.ToDataSet();

			// Example key: a context whose string form is "ctx" with module "C" gives "ctx|C";
			// what identifies a context here is whatever its ToString returns.
			string key = string.Format("{0}|{1}", context, Module);

			SummaryList summary = ContextPropertiesCache.Get<SummaryList>(key);
			if (summary == null)
			{
				summary = this.InternalGetPropertiesSummary(context, Module);
				// The built list is stored before conversion, so every later hit within the cache
				// lifetime gets its own DataSet from the same SummaryList.
				ContextPropertiesCache.Put(key, summary);
			}

            return summary.ToDataSet();
		}

		/// <summary>
		/// Produces one SummaryItem per property that has an option list, carrying the display text
		/// of the current value or a not-filled text when the value is not in the list.
		/// </summary>
		private SummaryList InternalGetPropertiesSummary(SOLRITRAContext context, string Module)
		{
			var rtnDs = new SummaryList();

			string[] currentContextProps = ("CodColigada;CodLocPrt;IdPrj;CodFilial;CodUnidadeBib;CodTipoCurso;EduTipoUsr;RhTipoUsr;ChapaFuncionario;CodigoExterno;ExercicioFiscal;DataSistema").Split(';');
			foreach (string item in currentContextProps)
			{
				using (DataSet ds = GetPropertyOptions(context, item, Module))
				{
					PropertyInfo propInfo = context.GetType().GetProperty(item);
					string strValue = Convert.ToString(propInfo.GetValue(context, null));
					// First ";"-separated segment of the context's info string for the property,
					// used as the item's PropertyName.
					var dataPropertName = context.GetPropertyInfo(item).Split(';')[0];

					bool valueFound = true;
					if (ds != null)
					{
						DataTable dtTable = ds.Tables["Options"];
						DataRow dr = dtTable.Rows.Find(strValue);

						if (dr != null)
						{
							// Column 1 is the display column of each builder, e.g. "1 - X" from
							// the company list, rather than the raw key.
							strValue = dr[1].ToString();
						}
						else
						{
							// The not-filled text replaces the value and PropertyValueFound is
							// false, so a caller can tell a missing value from a real one.
							strValue = Resources.SLibValidNaoPreenchido;
							valueFound = false;
						}
					
					
						rtnDs.Add(new SummaryItem(){PropertyName = dataPropertName, PropertyDescription = strValue, PropertyId = item, PropertyValueFound = valueFound});
					}
				}
			}
			return rtnDs;
		}

		public int GetLastColigada(SOLRITRAContext context)
		{
			// Delegates with the context's user code.
			return this.GetLastColigada(context.CodUsuario);
		}

		/// <summary>
		/// Returns the user's ULTIMACOLIGADA only while the user still has GPERMIS rows for that
		/// company and it is active ('T'); otherwise -1 comes back as the fallback handed to the
		/// query.
		/// </summary>
		public int GetLastColigada(string CodUsuario)
		{
			InitServer();
			string strSQL = @"SELECT U.ULTIMACOLIGADA 
                       FROM GUSUARIO U (NOLOCK) 
                       JOIN GPERMIS P (NOLOCK) ON P.CODUSUARIO = U.CODUSUARIO 
                       JOIN GCOLIGADA C (NOLOCK) ON C.CODCOLIGADA = P.CODCOLIGADA
                       WHERE C.ATIVO = 'T' AND U.CODUSUARIO = :CODUSUARIO AND P.CODCOLIGADA = U.ULTIMACOLIGADA 
                       GROUP BY ULTIMACOLIGADA";

			// GROUP BY folds the several GPERMIS rows the join can produce into one value.
			return Convert.ToInt32(DBS.QueryValueUnSec(-1, strSQL, CodUsuario));
		}

		/// <summary>
		/// Rebuilds the saved context of the user from GULTIMOCONTEXTOUSUARIO; with no matching
		/// row, a new SOLRITRAContext is returned with only its default values.
		/// </summary>
		public SOLRITRAContext GetLastContext(string CodUsuario)
		{
			InitServer();

			using (DataSet ds = new DataSet())
			{
				DataTable ResultTable = new DataTable("Context");
				SOLRITRAContext context = new SOLRITRAContext();
				ds.Tables.Add(ResultTable);

                // The join keeps the row only when the user still has permission in the saved
                // company for the saved system, or the saved system is 'G' or NULL.
                DBS.QueryFillUnSec(ds, "Context", "SELECT U.CODUSUARIO, U.CODCOLIGADA, U.CODSISTEMA, U.CODUSUARIOSERVICO, U.CODFILIAL, U.IDPRJ, U.CODTIPOCURSO," +
                                                        "        U.CODUNINDADEBIB, U.CODLOCPRT, U.EDUTIPOUSR, U.RHTIPOUSR, U.CHAPA, U.CODEXTERNO, U.IDEXERCICIO " +
                                                        "FROM GULTIMOCONTEXTOUSUARIO U (NOLOCK) " +
                                                        "JOIN GPERMIS P (NOLOCK) ON P.CODUSUARIO = U.CODUSUARIO AND (P.CODSISTEMA = U.CODSISTEMA OR U.CODSISTEMA = 'G' OR U.CODSISTEMA IS NULL) " +
                                                        "WHERE U.CODUSUARIO = :CODUSUARIO AND P.CODCOLIGADA = U.CODCOLIGADA", CodUsuario);

                if (ResultTable != null && ResultTable.Rows.Count > 0)
                {
                    DataRow dr = ResultTable.Rows[0];

                    // Every column but IDEXERCICIO goes through Convert; IDEXERCICIO alone goes
                    // through SOLRITRAConvert with -1 handed as its fallback.
                    context.CodColigada = Convert.ToInt32(dr["CODCOLIGADA"]);
                    context.CodSistema = Convert.ToString(dr["CODSISTEMA"]);
                    context.CodUsuarioServico = Convert.ToString(dr["CODUSUARIOSERVICO"]);
                    context.CodFilial = Convert.ToInt32(dr["CODFILIAL"]);
                    context.IdPrj = Convert.ToInt32(dr["IDPRJ"]);
                    context.CodTipoCurso = Convert.ToInt32(dr["CODTIPOCURSO"]);
                    context.CodUnidadeBib = Convert.ToInt32(dr["CODUNINDADEBIB"]);
                    context.CodLocPrt = Convert.ToInt32(dr["CODLOCPRT"]);
                    context.EduTipoUsr = Convert.ToString(dr["EDUTIPOUSR"]);
                    context.RhTipoUsr = Convert.ToString(dr["RHTIPOUSR"]);
                    context.ChapaFuncionario = Convert.ToString(dr["CHAPA"]);
                    context.CodigoExterno = Convert.ToString(dr["CODEXTERNO"]);
                    context.ExercicioFiscal = SOLRITRAConvert.ToInt32(dr["IDEXERCICIO"], -1);
                }

				return context;
			}
		}

		/// <summary>
		/// Upserts the user's context: updates the existing GULTIMOCONTEXTOUSUARIO row, or inserts
		/// one when none exists.
		/// </summary>
		public void SetLastContext(SOLRITRAContext context)
		{
			InitServer();

			int? CodColigada = context.CodColigada;
			// On Oracle a negative company code, e.g. -1, is written as NULL; other databases
			// store the number as given.
			if (DBS.IsOracle && CodColigada < 0)
			{
				CodColigada = null;
			}

			// The existence check and the write are two separate statements, so the choice between
			// update and insert is made on what the first one saw.
			bool isContextFound = DBS.QueryFindUnSec(@"SELECT CODUSUARIO FROM GULTIMOCONTEXTOUSUARIO (NOLOCK) WHERE CODUSUARIO = :CODUSUARIO", context.CodUsuario);
			// Arguments bind to the fifteen placeholders in the order they appear, so
			// context.CodUsuario fills both RECMODIFIEDBY and the WHERE clause; reordering either
			// list shifts every value.
			if (isContextFound)
				DBS.QueryExec(@"UPDATE GULTIMOCONTEXTOUSUARIO SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE, 
                                    CODCOLIGADA = :CODCOLIGADA, 
                                    CODSISTEMA = :CODSISTEMA, CODUSUARIOSERVICO = :CODUSUARIOSERVICO, CODFILIAL = :CODFILIAL, 
                                    IDPRJ = :IDPRJ, CODTIPOCURSO = :CODTIPOCURSO, CODUNINDADEBIB = :CODUNINDADEBIB, 
                                    CODLOCPRT = :CODLOCPRT, EDUTIPOUSR = :EDUTIPOUSR ,
                                    RHTIPOUSR = :RHTIPOUSR,
                                    CHAPA = :CHAPA, CODEXTERNO = :CODEXTERNO, IDEXERCICIO = :IDEXERCICIO
                                WHERE CODUSUARIO = :CODUSUARIO",
                            context.CodUsuario, CodColigada, context.CodSistema,
                            context.CodUsuarioServico, context.CodFilial,
                            context.IdPrj, context.CodTipoCurso, context.CodUnidadeBib,
                            context.CodLocPrt, context.EduTipoUsr, context.RhTipoUsr,
                            context.ChapaFuncionario, context.CodigoExterno, context.ExercicioFiscal, context.CodUsuario);
			else
				DBS.QueryExec(@"INSERT INTO GULTIMOCONTEXTOUSUARIO(CODCOLIGADA, CODSISTEMA, CODUSUARIOSERVICO, CODFILIAL, IDPRJ, CODTIPOCURSO, CODUNINDADEBIB, CODLOCPRT, EDUTIPOUSR, CODUSUARIO, RHTIPOUSR, CHAPA, CODEXTERNO, IDEXERCICIO,
              RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES(:CODCOLIGADA, :CODSISTEMA, :CODUSUARIOSERVICO, :CODFILIAL, :IDPRJ, :CODTIPOCURSO, :CODUNINDADEBIB, :CODLOCPRT, :EDUTIPOUSR, :CODUSUARIO,
              :RHTIPOUSR, :CHAPA, :CODEXTERNO, :IDEXERCICIO, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                CodColigada, context.CodSistema,
                context.CodUsuarioServico, context.CodFilial,
                context.IdPrj, context.CodTipoCurso, context.CodUnidadeBib,
                context.CodLocPrt, context.EduTipoUsr, context.CodUsuario,
                context.RhTipoUsr,
                context.ChapaFuncionario, context.CodigoExterno, context.ExercicioFiscal, context.CodUsuario, context.CodUsuario);
		}

		/// <summary>
		/// Get the first allowed coliagada for a user.
		/// </summary>
		/// <param name="context">Context</param>
		/// <returns>First allowed coligada - Codigo Coligada</returns>
		public int GetFirstAllowedCol(SOLRITRAContext context)
		{
			// Returns the code of the first active company the user has any permission in, or -1
			// when there is none.
			InitServer();

			string tblAllowedCol = "tbAllowedCol";

			using (DataSet ds = new DataSet())
			{
				string sqlQuery = @"SELECT DISTINCT GPERMIS.CODCOLIGADA FROM GPERMIS (NOLOCK) 
                       INNER JOIN GCOLIGADA (NOLOCK) ON GPERMIS.CODCOLIGADA = GCOLIGADA.CODCOLIGADA 
                       WHERE GCOLIGADA.ATIVO = 'T' 
                       AND GPERMIS.CODUSUARIO = :CODUSUARIO";

				DBS.QueryFill(ds, tblAllowedCol, sqlQuery, context.CodUsuario);
				DataTable tblResult = ds.Tables[tblAllowedCol];

				// Rows[0] is the first row in the order the database returns them, as the query
				// sets no ORDER BY.
				if (tblResult.Rows.Count > 0)
				{
					// Get first value allowed for this user
					return Convert.ToInt32(tblResult.Rows[0]["CODCOLIGADA"]);
				}
				return -1;
			}
		}

		/// <summary>
		/// Stores the given code as the user's last company in GUSUARIO, setting only RECMODIFIEDBY
		/// and ULTIMACOLIGADA.
		/// </summary>
		public void SetLastColigada(SOLRITRAContext context, int CodColigada)
		{
			InitServer();

			DBS.OpenConnection();
			// The DBS flag is saved and restored in finally, so the change made here does not
			// outlive this update even when it throws.
			bool bOrigSkipControlColumns = DBS.SkipControlColumns;
			try
			{
				DBS.SkipControlColumns = true;

				DBS.QueryExec(@"UPDATE GUSUARIO SET 
						RECMODIFIEDBY = :RECMODIFIEDBY,
                        ULTIMACOLIGADA = :ULTIMACOLIGADA
                        WHERE CODUSUARIO = :CODUSUARIO",
				context.CodUsuario, CodColigada, context.CodUsuario);
			}
			finally
			{
				DBS.SkipControlColumns = bOrigSkipControlColumns;
				// Paired with OpenConnection above, so the connection is closed on both the
				// success and the failure path.
				DBS.CloseConnection();
			}
		}

		/// <summary>
		/// Recupera os Sistemas permitidos para o usuário em relação a coligada selecionada
		/// </summary>
		/// <param name="context">Contexto do usuário</param>
		/// <param name="coligada">Coligada selecionada</param>
		/// <returns>Tabela com os sistemas permitidos</returns>
		public DataTable GetSistemasPermitidosColigada(SOLRITRAContext context, int coligada)
		{
			// Lists CODSISTEMA, caption and class name of each module whose system the user holds
			// in the given company, ordered by caption.
			DataSet ds = new DataSet();

			string strGetSistemas = @"SELECT 
	                                     M.CODSISTEMA, M.MODULECAPTION, M.CLASSNAME
                                       FROM 
	                                     GPERMIS P, GMODULO M
                                       WHERE 
	                                     P.CODUSUARIO = :codUsuario  
	                                     AND P.CODCOLIGADA = :coligada 
	                                     AND M.CODSISTEMA = P.CODSISTEMA
                                       ORDER BY
	                                     M.MODULECAPTION";

			InitServer();
			DBS.QueryFill(ds, "SISTEMAS", strGetSistemas, context.CodUsuario, coligada);

			return ds != null ? ds.Tables["SISTEMAS"] : null;
		}

		/// <summary>
		/// Same query as GetSistemasPermitidosColigada, but bound through named ORM parameters and
		/// mapped to GMODULO entities, then projected to DTOs.
		/// </summary>
		public IEnumerable<SistemasDTO> GetSistemasPermitidos(string codUsuario, int coligada) {

			InitServer();

			var parms = new Dictionary<string, object>();

			string strGetSistemas = @"SELECT 
	                                     M.CODSISTEMA, M.MODULECAPTION, M.CLASSNAME
                                       FROM 
	                                     GPERMIS P, GMODULO M
                                       WHERE 
	                                     P.CODUSUARIO = " + parms.AddNewParameterAndNameIt("codUsuario", codUsuario, ((IRMSBaseORMAdapter)DBS).Dialect) + @"
                                         AND P.CODCOLIGADA = " + parms.AddNewParameterAndNameIt("codColigada", coligada, ((IRMSBaseORMAdapter)DBS).Dialect) + @"
	                                     AND M.CODSISTEMA = P.CODSISTEMA
                                       ORDER BY
	                                     M.MODULECAPTION";

			var gMods = ((IRMSBaseORMAdapter)DBS).GetAll<GMODULO>(strGetSistemas, parms);
			// ToList runs the projection at once, so the caller gets a finished list rather than a
			// deferred query.
			var rtn = gMods.Select(gMod => new SistemasDTO(){Classname = gMod.Classname, Codsistema = gMod.Codsistema, Modulecaption = gMod.Modulecaption}).ToList();

			return rtn;
		}

        //
		// Context Options
		//

		private DataSet GetColigadaOptions(SOLRITRAContext context, string Module)
		{
			// Builds the active companies the user has permission in, keyed by CODCOLIGADA and
			// shown as "code - name", e.g. 1 and "X" give "1 - X".
			Object[] parameters = { context.CodUsuario };

			StringBuilder strSQL = new StringBuilder();
			strSQL.AppendLine("SELECT DISTINCT C.CODCOLIGADA, (CAST(C.CODCOLIGADA AS VARCHAR(50)) || ' - ' || C.NOMEFANTASIA) AS NOMEFANTASIA");
			strSQL.AppendLine("FROM GCOLIGADA C (NOLOCK), GPERMIS P (NOLOCK) ");
			strSQL.AppendLine("WHERE \tC.CODCOLIGADA = P.CODCOLIGADA AND ");
			strSQL.AppendLine("        P.CODUSUARIO = :CODUSUARIO AND ");
			strSQL.AppendLine("        C.ATIVO = 'T' ");
			strSQL.AppendLine("ORDER BY C.CODCOLIGADA ASC ");

			DataSet ds = new DataSet();
			// The Options table and its typed columns are created before QueryFill runs, so the
			// key column is int whether or not any row comes back.
			DataTable dt = new DataTable();
			dt.TableName = "Options";
			dt.Columns.Add("CODCOLIGADA", typeof(int));
			dt.Columns.Add("NOMEFANTASIA", typeof(string));
			ds.Tables.Add(dt);

			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), parameters);

			DataTable tblResult = ds.Tables["Options"];
			// Sets the key that Rows.Find relies on in the context-string methods; each builder
			// below repeats this step for the same reason.
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		private DataSet GetLocPrtOptions(SOLRITRAContext context)
		{
			// Lists the localities linked to the user in NUSUARIOLOCALIDADE, ordered by name,
			// keyed by CODIGO.
			StringBuilder strSQL = new StringBuilder();

			strSQL.AppendLine("SELECT NLOCALIDADE.CODIGO, NLOCALIDADE.NOME");
			strSQL.AppendLine("FROM NLOCALIDADE (NOLOCK), NUSUARIOLOCALIDADE (NOLOCK)");
			strSQL.AppendLine("WHERE NLOCALIDADE.CODIGO = NUSUARIOLOCALIDADE.CODLOCALIDADE AND");
			strSQL.AppendLine("      NUSUARIOLOCALIDADE.CODUSUARIO =:CodUsuario");
			strSQL.AppendLine("ORDER BY NLOCALIDADE.NOME");

			DataSet ds = new DataSet();

			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodUsuario);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		private DataSet GetUnidadeBibOptions(SOLRITRAContext context)
		{
            // Lists the library units of the context's company and branch for which the user
            // appears in LRESPONSUNIDADE, shown as "code - unit".
            string strSQL = @"SELECT LUNIDADE.CODIGO, (CAST(LUNIDADE.CODIGO AS VARCHAR(50)) || ' - ' || LUNIDADE.UNIDADE) AS UNIDADE 
                      FROM LUNIDADE (NOLOCK), LRESPONSUNIDADE (NOLOCK)
                        WHERE LUNIDADE.CODCOLIGADA = :CODCOLIGADA
                        AND LUNIDADE.CODFILIAL = :CODFILIAL
                        AND LRESPONSUNIDADE.CODUSUARIO = :CODUSUARIO
                        AND LUNIDADE.CODCOLIGADA = LRESPONSUNIDADE.CODCOLIGADA
                        AND LUNIDADE.CODFILIAL = LRESPONSUNIDADE.CODFILIAL
                        AND LUNIDADE.CODIGO = LRESPONSUNIDADE.CODUNIDADE
                        /*AND*/";

			DataSet ds = new DataSet();

			InitServer();
			// Three positional values for the three placeholders: company, branch, user.
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodFilial, context.CodUsuario);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

        /// <summary>
        /// Lists course types granted to the user in the context's company and branch, with the
        /// ACESSO values allowed depending on the environment.
        /// </summary>
        private DataSet GetTipoCursoOptions(SOLRITRAContext context)
        {
            StringBuilder strSQL = new StringBuilder();
            strSQL.AppendLine("SELECT DISTINCT STIPOCURSO.CODTIPOCURSO, (CAST(STIPOCURSO.CODTIPOCURSO AS VARCHAR(50)) || ' - ' || STIPOCURSO.NOME) AS NOME ");
            strSQL.AppendLine("FROM SUSUARIOFILIAL (NOLOCK), STIPOCURSO (NOLOCK) ");
            strSQL.AppendLine("WHERE  STIPOCURSO.CODCOLIGADA = SUSUARIOFILIAL.CODCOLIGADA AND ");
            strSQL.AppendLine("       STIPOCURSO.CODTIPOCURSO = SUSUARIOFILIAL.CODTIPOCURSO AND ");
            strSQL.AppendLine("       SUSUARIOFILIAL.CODCOLIGADA = :CODCOLIGADA AND ");
            strSQL.AppendLine("       SUSUARIOFILIAL.CODFILIAL   = :CODFILIAL AND ");
            strSQL.AppendLine("       SUSUARIOFILIAL.CODUSUARIO  = :CODUSUARIO AND ");
            // Web contexts accept ACESSO 1 or 2; every other environment accepts 0 or 2.
            if (context.Environment == SOLRITRAEnvironment.Web)
                strSQL.AppendLine("      (SUSUARIOFILIAL.ACESSO = 2 OR SUSUARIOFILIAL.ACESSO = 1) ");
            else
                strSQL.AppendLine("      (SUSUARIOFILIAL.ACESSO = 2 OR SUSUARIOFILIAL.ACESSO = 0) ");
                
            strSQL.AppendLine("/*AND*/");

            DataSet ds = new DataSet();

            InitServer();

            // For systems "U" and "E", "AND 1 = 2" makes the query return no rows but still gives
            // the table its columns, and a single row with code 1 and the not-applicable text is
            // added, so the list always holds exactly that one choice.
            if (context.CodSistema == "U" || context.CodSistema == "E")
            {
                strSQL.AppendLine("      AND 1 = 2 ");
                DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodFilial, context.CodUsuario);

                // Forçar a existência do tipo de curso 1
                DataTable Options = ds.Tables["Options"];
                DataRow NewRow = Options.NewRow();
                NewRow["CODTIPOCURSO"] = "1";
                NewRow["NOME"] = Resources.SLibFilialOptNotApplicable;
                Options.Rows.Add(NewRow);
            }
            else
                DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodFilial, context.CodUsuario);

            DataTable tblResult = ds.Tables["Options"];
            if (tblResult.Columns.Count > 0)
                tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

            return ds;
        }

		/// <summary>
		/// Lists the projects of the context's company that the user has in MPRJUSR and for which
		/// the user holds a GPERMIS row of system 'M', shown as "code-description-label:revision".
		/// </summary>
		private DataSet GetPrjOptions(SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();

			InitServer();
			// The display text is concatenated per dialect: || on Oracle, CONCAT on MySQL, + with
			// CONVERT elsewhere; the revision label is taken from resources and embedded as an SQL
			// literal.
			if (DBS.IsOracle)
				strSQL.AppendLine(string.Format("SELECT MPRJ.IDPRJ,MPRJ.CODPRJ || '-' || MPRJ.DESCRICAO || '-{0}:' || TO_CHAR(MPRJ.REVISAO) AS DESCRICAO, MPRJ.CODPRJ", Resources.SLibRevisao));
			else if (DBS.DatabaseType == GARMEREL.Lib.Data.DatabaseType.MySql)
				strSQL.AppendLine(string.Format("SELECT MPRJ.IDPRJ, CONCAT(MPRJ.CODPRJ, '-', MPRJ.DESCRICAO, '-{0}:', MPRJ.REVISAO) AS DESCRICAO, MPRJ.CODPRJ", Resources.SLibRevisao));
			else
				strSQL.AppendLine(string.Format("SELECT MPRJ.IDPRJ,MPRJ.CODPRJ + '-' + MPRJ.DESCRICAO + '-{0}:' + CONVERT(VARCHAR(50), MPRJ.REVISAO) AS DESCRICAO, MPRJ.CODPRJ", Resources.SLibRevisao));
			strSQL.AppendLine("FROM MPRJ (NOLOCK), GPERMIS (NOLOCK)");
			strSQL.AppendLine("WHERE MPRJ.CODCOLIGADA = :CODCOLIGADA AND");
			strSQL.AppendLine("      MPRJ.CODCOLIGADA = GPERMIS.CODCOLIGADA AND ");
			strSQL.AppendLine("      GPERMIS.CODSISTEMA = 'M' AND");
			strSQL.AppendLine("      GPERMIS.CODUSUARIO = :CODUSUARIO AND");
			strSQL.AppendLine("       ((MPRJ.IDPRJ IN (SELECT IDPRJ FROM MPRJUSR (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA2 AND CODUSUARIO = :CODUSUARIO2)))");
			strSQL.AppendLine("/*AND*/");
			strSQL.AppendLine("ORDER BY CODPRJ");

			DataSet ds = new DataSet();

			// Four positional values, company and user twice, matching the repeated placeholders
			// in the subquery.
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario, context.CodColigada, context.CodUsuario);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Picks the branch list by module: "S", "E" and "U" use the user-access list, "C" the
		/// filtered accounting list, "L" the library list, and any other value, null included, the
		/// plain company list.
		/// </summary>
		private DataSet GetFilialOptions(SOLRITRAContext context, string module)
		{
			switch (module)
			{
				//Modulo de educacional
				case "S":
					return GetEduFilialOptions(context);
				case "E":
					return GetEduFilialOptions(context);
				case "U":
					return GetEduFilialOptions(context);
				//Modulo de contabilidade
				case "C":
					return GetCtbFilialOptions(context);
				//Modulo de Bibliotecas
				case "L":
					return GetBibFilialOptions(context);
				//Outros modulos
				default:
					return GetFisFilialOptions(context);
			}
		}

		/// <summary>
		/// Lists the company's branches for which the user has a SUSUARIOFILIAL row with the ACESSO
		/// values of the environment, shown as "code - name".
		/// </summary>
		private DataSet GetEduFilialOptions(SOLRITRAContext context)
		{
			InitServer();

			StringBuilder strSQL = new StringBuilder();
			strSQL.AppendLine("SELECT");
			strSQL.AppendLine("\tGFILIAL.CODFILIAL, (CAST(GFILIAL.CODFILIAL AS VARCHAR(50)) || ' - ' || GFILIAL.NOMEFANTASIA ) AS NOMEFANTASIA, GFILIAL.CODCOLIGADA");
			strSQL.AppendLine("FROM");
			strSQL.AppendLine("\tGFILIAL (NOLOCK)");
			strSQL.AppendLine("WHERE");
			strSQL.AppendLine("\tGFILIAL.CODCOLIGADA  = :CODCOLIGADA");
			strSQL.AppendLine("\tAND EXISTS (");
			strSQL.AppendLine("\t\tSELECT 1");
			strSQL.AppendLine("\t\tFROM SUSUARIOFILIAL (NOLOCK)");
			strSQL.AppendLine("\t\tWHERE SUSUARIOFILIAL.CODCOLIGADA = GFILIAL.CODCOLIGADA");
			strSQL.AppendLine("\t\t\tAND SUSUARIOFILIAL.CODFILIAL   = GFILIAL.CODFILIAL");
			strSQL.AppendLine("\t\t\tAND SUSUARIOFILIAL.CODUSUARIO  = :CODUSUARIO");
			if (context.Environment == SOLRITRAEnvironment.Web)
				strSQL.AppendLine("\t\t\tAND SUSUARIOFILIAL.ACESSO IN (1, 2)  /*AND*/");
			else
				strSQL.AppendLine("\t\t\tAND SUSUARIOFILIAL.ACESSO IN (0, 2)  /*AND*/");
			strSQL.AppendLine("\t\t)");

            // Appended after the EXISTS block and before ORDER BY, so for systems "U" and "E" the
            // whole query returns no rows.
            if (context.CodSistema == "U" || context.CodSistema == "E")
                strSQL.AppendLine("\t\tAND 1 = 2 ");

			strSQL.AppendLine("ORDER BY GFILIAL.CODFILIAL ASC");

			// On SQL Server the hint limits the query to two parallel threads.
			if (DBS.IsSqlServer)
				strSQL.AppendLine("OPTION (MAXDOP 2)");

			DataSet ds = new DataSet();

            // Both branches run the same fill; systems "U" and "E" then add a single row with
            // branch 1 and the not-applicable text, so that is their only choice.
            if (context.CodSistema == "U" || context.CodSistema == "E")
            {
                DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario);

                // Forçar a existência da filial 1
                DataTable Options = ds.Tables["Options"];
                DataRow NewRow = Options.NewRow();
                NewRow["CODFILIAL"] = "1";
                NewRow["NOMEFANTASIA"] = Resources.SLibFilialOptNotApplicable;
                Options.Rows.Add(NewRow);
            }
            else
                DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario);

            DataTable tblResult = ds.Tables["Options"];

			if (tblResult.Columns.Count > 0)
                tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Lists every branch of the context's company with no user filter.
		/// </summary>
		private DataSet GetFisFilialOptions(SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();

			strSQL.AppendLine("SELECT CODFILIAL, (CAST(CODFILIAL AS VARCHAR(50)) || ' - ' || NOMEFANTASIA ) AS NOMEFANTASIA, CODCOLIGADA");
			strSQL.AppendLine("FROM GFILIAL (NOLOCK)");
			strSQL.AppendLine("WHERE CODCOLIGADA = :CODCOLIGADA");
			strSQL.AppendLine("/*AND*/");
			strSQL.AppendLine("ORDER BY CODFILIAL ASC");

			DataSet ds = new DataSet();

			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Lists the company's branches, narrowed by the GFILIAL filters bound to the user directly
		/// and through the user's profile for system "C".
		/// </summary>
		private DataSet GetCtbFilialOptions(SOLRITRAContext context)
		{
			string filtroGFILIAL = string.Empty;

			InitServer();

			try
			{
				// -1 is handed as the fallback, so a missing filter leaves the id at -1 and its
				// expression empty.
				int IDFILTROU = SOLRITRAConvert.ToInt32(DBS.QueryValue(-1, @"SELECT IDFILTRO FROM GFILTROUSUARIO (NOLOCK)
                                                                 WHERE CODCOLIGADA = :CODCOLIGADA_N AND
                                                                 CODUSUARIO = :CODUSUARIO_S AND TABELA = 'GFILIAL'", context.CodColigada, context.CodUsuario));
				int IDFILTROP = SOLRITRAConvert.ToInt32(DBS.QueryValue(-1, @"SELECT IDFILTRO FROM GUSRPERFIL U (NOLOCK), GFILTROPERFIL P (NOLOCK)
																							WHERE U.CODPERFIL = P.CODPERFIL AND U.CODSISTEMA = P.CODSISTEMA
																							 AND U.CODCOLIGADA = P.CODCOLIGADA
																							 AND P.CODCOLIGADA = :CODCOLIGADA_N
																							 AND P.CODSISTEMA = :CODSISTEMA_S
																							 AND U.CODUSUARIO = :CODUSUARIO_S                                                    
																							 AND TABELA = 'GFILIAL'", context.CodColigada, "C", context.CodUsuario));

				// The filter server is created only to supply the GFILIAL schema to each
				// expression and is disposed when the block ends.
				using (IRMSFilterServer fServer = this.CreateServer<IRMSFilterServer>("SOLRITRAFilterServer"))
				{
					string Exp1 = string.Empty;
					string Exp2 = string.Empty;

					if (IDFILTROP > -1)
						Exp1 = SOLRITRAFilter.GetFilterItemExpression(context.CodColigada, "C", context.CodUsuario, fServer.GetTableSchema("GFILIAL"), IDFILTROP);

					if (IDFILTROU > -1)
						Exp2 = SOLRITRAFilter.GetFilterItemExpression(context.CodColigada, "C", context.CodUsuario, fServer.GetTableSchema("GFILIAL"), IDFILTROU);

					// Example: both ids found give "AND (p) AND (u)"; only the user filter gives "
					// AND (u)"; neither gives an empty string.
					filtroGFILIAL = string.IsNullOrEmpty(Exp1) ? "" : "AND (" + Exp1 + ")";
					filtroGFILIAL += string.IsNullOrEmpty(Exp2) ? "" : " AND (" + Exp2 + ")";
				}
			}
			catch
			{
				// Any exception while reading or building the filters drops both, and the query
				// lists every branch of the company.
				filtroGFILIAL = string.Empty;
			}

			StringBuilder strSQL = MontaConsultaGetCtbFilialOptions(filtroGFILIAL, context);

			DataSet ds = new DataSet();

			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Inserts the filter text between the WHERE clause and ORDER BY after
		/// ResolveFilterContextVars has substituted context values into it; an empty filter leaves
		/// the plain company query.
		/// </summary>
		private StringBuilder MontaConsultaGetCtbFilialOptions(string filtroGFILIAL, SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();
			strSQL.AppendLine("SELECT CODFILIAL, (CAST(CODFILIAL AS VARCHAR(50)) || ' - ' || NOMEFANTASIA ) AS NOMEFANTASIA, CODCOLIGADA");
			strSQL.AppendLine("FROM GFILIAL (NOLOCK)");
			strSQL.AppendLine("WHERE CODCOLIGADA = :CODCOLIGADA");
			if (!string.IsNullOrEmpty(filtroGFILIAL))
			{
				string s = SOLRITRAUtils.ResolveFilterContextVars(filtroGFILIAL, context);
				strSQL.AppendLine(s);
			}
			strSQL.AppendLine("/*AND*/");
			strSQL.AppendLine("ORDER BY CODFILIAL ASC");

			return strSQL;
		}


		/// <summary>
		/// Lists the company's branches in which the user appears in LRESPONSUNIDADE for at least
		/// one unit.
		/// </summary>
		private DataSet GetBibFilialOptions(SOLRITRAContext context)
		{
            StringBuilder strSQL = new StringBuilder();

            strSQL.AppendLine("SELECT CODFILIAL, (CAST(CODFILIAL AS VARCHAR(50)) || ' - ' || NOMEFANTASIA ) AS NOMEFANTASIA, CODCOLIGADA");
			strSQL.AppendLine("FROM GFILIAL (NOLOCK)");
			strSQL.AppendLine("WHERE CODCOLIGADA = :CODCOLIGADA");
			strSQL.AppendLine("  AND EXISTS (");
			strSQL.AppendLine("     SELECT 1");
			strSQL.AppendLine("     FROM LRESPONSUNIDADE (NOLOCK)");
			strSQL.AppendLine("     WHERE LRESPONSUNIDADE.CODCOLIGADA = GFILIAL.CODCOLIGADA");
			strSQL.AppendLine("       AND LRESPONSUNIDADE.CODFILIAL   = GFILIAL.CODFILIAL");
			strSQL.AppendLine("       AND LRESPONSUNIDADE.CODUSUARIO  = :CODUSUARIO");
			strSQL.AppendLine("  )");            
            strSQL.AppendLine("/*AND*/");
			strSQL.AppendLine("ORDER BY CODFILIAL ASC");

			DataSet ds = new DataSet();

			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Returns one row per user type the user qualifies for in the company: 'A', 'P', 'F' and
		/// 'R' with resource captions, and 'E' with a fixed caption; UNION also drops duplicate
		/// rows.
		/// </summary>
		private DataSet GetTipoUsrOption(SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();

			strSQL.AppendLine(string.Format("SELECT 'A' CODIGO, '{0}' DESCRICAO", Resources.SLibAluno));
			strSQL.AppendLine("FROM GUSUARIO (NOLOCK)");
			strSQL.AppendLine("WHERE CODUSUARIO = :CODUSUARIO AND");
			strSQL.AppendLine("      EXISTS ( SELECT U.CODUSUARIO");
			strSQL.AppendLine("               FROM GUSUARIO U (NOLOCK),PPESSOA P (NOLOCK), SALUNO S (NOLOCK)");
			strSQL.AppendLine("               WHERE  U.CODUSUARIO = P.CODUSUARIO AND");
			strSQL.AppendLine("                      P.CODIGO = S.CODPESSOA AND");
			strSQL.AppendLine("                      S.CODCOLIGADA = :CODCOLIGADA AND");
			strSQL.AppendLine("                      U.CODUSUARIO = :CODUSUARIO1)");
			strSQL.AppendLine("UNION");
			strSQL.AppendLine(string.Format("SELECT 'P' CODIGO, '{0}' DESCRICAO", Resources.SLibProfessor));
			strSQL.AppendLine("FROM GUSUARIO (NOLOCK)");
			strSQL.AppendLine("WHERE CODUSUARIO = :CODUSUARIO2 AND");
			strSQL.AppendLine("      EXISTS ( SELECT U.CODUSUARIO");
			strSQL.AppendLine("               FROM GUSUARIO U (NOLOCK), PPESSOA P (NOLOCK), SPROFESSOR S (NOLOCK)");
			strSQL.AppendLine("               WHERE U.CODUSUARIO = P.CODUSUARIO AND");
			strSQL.AppendLine("                     P.CODIGO = S.CODPESSOA AND");
			strSQL.AppendLine("                     S.CODCOLIGADA = :CODCOLIGADA1 AND");
			strSQL.AppendLine("                      U.CODUSUARIO = :CODUSUARIO3)");
			strSQL.AppendLine("UNION");
			strSQL.AppendLine(string.Format("SELECT 'F' CODIGO, '{0}' DESCRICAO", Resources.SLibFuncionario));
			strSQL.AppendLine("FROM  GUSUARIO (NOLOCK)");
			strSQL.AppendLine("WHERE CODUSUARIO = :CODUSUARIO4 AND");
			strSQL.AppendLine("      EXISTS ( SELECT U.CODUSUARIO");
			strSQL.AppendLine("               FROM GUSUARIO U (NOLOCK), PPESSOA P (NOLOCK), PFUNC F (NOLOCK)");
			strSQL.AppendLine("               WHERE U.CODUSUARIO  = P.CODUSUARIO AND");
			strSQL.AppendLine("                     P.CODIGO      = F.CODPESSOA AND");
			strSQL.AppendLine("                     F.CODCOLIGADA = :CODCOLIGADA2 AND");
			strSQL.AppendLine("                     U.CODUSUARIO  = :CODUSUARIO5)");
			strSQL.AppendLine("UNION");
			// 'R' is granted if any of the five UNIONed links ties the user to a SALUNO row or to
			// SRESPONSAVELCONTRATO in the company.
			strSQL.AppendLine(string.Format("SELECT 'R' CODIGO, '{0}' DESCRICAO", Resources.SLibResponsavel));
			strSQL.AppendLine("FROM  GUSUARIO (NOLOCK)");
			strSQL.AppendLine("WHERE CODUSUARIO = :CODUSUARIO6 AND");
			strSQL.AppendLine("      EXISTS (SELECT U.CODUSUARIO");
			strSQL.AppendLine("              FROM GUSUARIO U (NOLOCK), PPESSOA P (NOLOCK), SALUNO A (NOLOCK),");
			strSQL.AppendLine("                   SPESSOA SP (NOLOCK)");
			strSQL.AppendLine("              WHERE U.CODUSUARIO = P.CODUSUARIO AND");
			strSQL.AppendLine("                    SP.CODIGO = A.CODPESSOA AND");
			strSQL.AppendLine("                    P.CODIGO = A.CODPESSOARACA AND");
			strSQL.AppendLine("                    A.CODCOLIGADA = :CODCOLIGADA3 AND");
			strSQL.AppendLine("                    U.CODUSUARIO = :CODUSUARIO7");
			strSQL.AppendLine("              UNION");
			strSQL.AppendLine("              SELECT U.CODUSUARIO");
			strSQL.AppendLine("              FROM GUSUARIO U (NOLOCK), PPESSOA P (NOLOCK), SALUNO A (NOLOCK),");
			strSQL.AppendLine("                   SPESSOA SP (NOLOCK)");
			strSQL.AppendLine("              WHERE U.CODUSUARIO = P.CODUSUARIO AND");
			strSQL.AppendLine("                    SP.CODIGO = A.CODPESSOA AND");
			strSQL.AppendLine("                    P.CODIGO = SP.CODPESSOAPAI AND");
			strSQL.AppendLine("                    A.CODCOLIGADA = :CODCOLIGADA4 AND");
			strSQL.AppendLine("                    U.CODUSUARIO = :CODUSUARIO8");
			strSQL.AppendLine("              UNION");
			strSQL.AppendLine("              SELECT U.CODUSUARIO");
			strSQL.AppendLine("              FROM GUSUARIO U (NOLOCK), PPESSOA P (NOLOCK), SALUNO A (NOLOCK),");
			strSQL.AppendLine("                   SPESSOA SP (NOLOCK)");
			strSQL.AppendLine("              WHERE U.CODUSUARIO = P.CODUSUARIO AND");
			strSQL.AppendLine("                    SP.CODIGO = A.CODPESSOA AND");
			strSQL.AppendLine("                    P.CODIGO = SP.CODPESSOAMAE AND");
			strSQL.AppendLine("                    A.CODCOLIGADA = :CODCOLIGADA5 AND");
			strSQL.AppendLine("                    U.CODUSUARIO = :CODUSUARIO9");
			strSQL.AppendLine("              UNION");
			strSQL.AppendLine("              SELECT U.CODUSUARIO");
			strSQL.AppendLine("              FROM GUSUARIO U (NOLOCK), FCFO F (NOLOCK), SALUNO A (NOLOCK)");
			strSQL.AppendLine("              WHERE U.CODUSUARIO = F.CODUSUARIOACESSO AND");
			strSQL.AppendLine("                    A.CODCOLCFO = F.CODCOLIGADA AND");
			strSQL.AppendLine("                    A.CODCFO = F.CODCFO AND ");
			strSQL.AppendLine("                    A.CODCOLIGADA = :CODCOLIGADA6 AND ");
			strSQL.AppendLine("                    U.CODUSUARIO = :CODUSUARIO10");
			strSQL.AppendLine("              UNION");
			strSQL.AppendLine("              SELECT U.CODUSUARIO");
			strSQL.AppendLine("              FROM GUSUARIO U (NOLOCK), FCFO F (NOLOCK), SRESPONSAVELCONTRATO A (NOLOCK)");
			strSQL.AppendLine("              WHERE U.CODUSUARIO = F.CODUSUARIOACESSO AND");
			strSQL.AppendLine("                    A.CODCOLCFO = F.CODCOLIGADA AND ");
			strSQL.AppendLine("                    A.CODCFO = F.CODCFO AND ");
			strSQL.AppendLine("                    A.CODCOLIGADA = :CODCOLIGADA7 AND ");
			strSQL.AppendLine("                    U.CODUSUARIO = :CODUSUARIO11)");
			strSQL.AppendLine("              UNION");
			// The 'E' branch checks SEMPRESAFUNCIONARIO by user only, with no company condition.
			strSQL.AppendLine("              SELECT 'E' CODIGO, 'Empresa' DESCRICAO");
			strSQL.AppendLine("              FROM GUSUARIO (NOLOCK)");
			strSQL.AppendLine("              WHERE CODUSUARIO = :CODUSUARIO12 AND");
			strSQL.AppendLine("                    EXISTS ( SELECT U.CODUSUARIO");
			strSQL.AppendLine("                               FROM GUSUARIO U (NOLOCK), SEMPRESAFUNCIONARIO E (NOLOCK)");
			strSQL.AppendLine("                              WHERE U.CODUSUARIO = E.CODUSUARIO AND");
			strSQL.AppendLine("                                    E.CODUSUARIO = :CODUSUARIO13)");

			DataSet ds = new DataSet();

			InitServer();
			// In this environment a query that can return no rows is run instead, so the table has
			// CODIGO and DESCRICAO columns but stays empty.
			if (context.Environment == SOLRITRAEnvironment.TOTVSGestao)
			{
				DBS.QueryFillUnSec(ds, "Options", @"SELECT NULL CODIGO, NULL DESCRICAO FROM GUSUARIO (NOLOCK) WHERE 1 = 2");
			}
			else
			{
				// Twenty-two values, lining up one to one and in order with the twenty-two
				// placeholders of the UNION query; any edit to the SQL must keep this list in
				// step.
				DBS.QueryFillUnSec(ds, "Options", strSQL.ToString(), context.CodUsuario, context.CodColigada, context.CodUsuario, context.CodUsuario, context.CodColigada, context.CodUsuario,
															context.CodUsuario, context.CodColigada, context.CodUsuario, context.CodUsuario, context.CodColigada,
															context.CodUsuario, context.CodColigada, context.CodUsuario, context.CodColigada,
															context.CodUsuario, context.CodColigada, context.CodUsuario, context.CodColigada,
															context.CodUsuario, context.CodUsuario, context.CodUsuario);
			}

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Returns '01' with the employee caption when the user has a PFUNC row in the company, and
		/// '02' with the external caption when a PEXTERNO row exists; either, both or neither may
		/// appear.
		/// </summary>
		private DataSet GetRhTipoUsrOptions(SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();

			// DISTINCT keeps one row per branch however many PFUNC or PEXTERNO rows match.
			strSQL.AppendLine(string.Format(" SELECT DISTINCT '01' Codigo, '{0}' Descricao", Resources.SLibFuncionario));
			strSQL.AppendLine(" FROM PFUNC (NOLOCK), PPESSOA (NOLOCK) ");
			strSQL.AppendLine(" WHERE PFUNC.CODCOLIGADA  = :CODCOLIGADA ");
			strSQL.AppendLine("   AND PPESSOA.CODUSUARIO = :CODUSUARIO ");
			strSQL.AppendLine("   AND PFUNC.CODPESSOA    = PPESSOA.CODIGO ");
			strSQL.AppendLine("   /*AND*/");
			strSQL.AppendLine(" UNION ");
			strSQL.AppendLine(string.Format(" SELECT DISTINCT '02' Codigo, '{0}' Descricao ", Resources.SLibExterno));
			strSQL.AppendLine(" FROM PEXTERNO (NOLOCK), PPESSOA (NOLOCK) ");
			strSQL.AppendLine(" WHERE PEXTERNO.CODCOLIGADA  = :CODCOLIGADA ");
			strSQL.AppendLine("   AND PPESSOA.CODUSUARIO    = :CODUSUARIO ");
			strSQL.AppendLine("   AND PEXTERNO.CODPESSOA    = PPESSOA.CODIGO ");
			strSQL.AppendLine("   /*AND*/");

			DataSet ds = new DataSet();

			InitServer();
			// Two values serve both halves of the UNION, which reuse the same placeholder names.
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario);

			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Lists the user's CHAPA values in the company, the same column serving as key and
		/// display, and only when RhTipoUsr is "01", as the '01' = :TIPOUSUARIO test shows.
		/// </summary>
		private DataSet GetChapaOptions(SOLRITRAContext context)
		{
			DataSet ds = new DataSet();

			StringBuilder strSQL = new StringBuilder();
			strSQL.AppendLine(" SELECT CHAPA, CHAPA ");
			strSQL.AppendLine(" FROM PFUNC (NOLOCK), PPESSOA (NOLOCK) ");
			strSQL.AppendLine(" WHERE PFUNC.CODCOLIGADA  = :CODCOLIGADA ");
			strSQL.AppendLine("   AND PPESSOA.CODUSUARIO = :CODUSUARIO ");
			strSQL.AppendLine("   AND PFUNC.CODPESSOA    = PPESSOA.CODIGO ");
			strSQL.AppendLine("   AND '01' = :TIPOUSUARIO ");
			strSQL.AppendLine("   /*AND*/");



			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario, context.RhTipoUsr);

			DataTable tblResult = ds.Tables["Options"];
			// When RhTipoUsr is "02" and no rows came back, a "-1" row with the not-filled caption
			// is added, so a "-1" value still matches a row.
			if (context.RhTipoUsr == "02" && tblResult.Rows.Count == 0)
			{
				tblResult.Rows.Add(new object[] { "-1", Resources.SLibCaptionNaoPreenchido });
			}

			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Lists the fiscal exercises of the company: company-wide ones (branch NULL or 0) when
		/// NATUREZAGLOBAL is 1, otherwise those of the context's branch.
		/// </summary>
		private DataSet GetExercicioFiscal(SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();

			strSQL.AppendLine(" SELECT ID_EXERCICIO,DESCRICAO,DATAINICIAL,DATAFINAL ");
			strSQL.AppendLine(" FROM DEXERCICIONATUREZA (NOLOCK), DPARAMETROS (NOLOCK) ");
			strSQL.AppendLine(" WHERE DEXERCICIONATUREZA.CODCOLIGADA = DPARAMETROS.CODCOLIGADA ");
			strSQL.AppendLine(" AND   DEXERCICIONATUREZA.CODCOLIGADA = :CODCOLIGADA  ");
			strSQL.AppendLine(" AND   ((DPARAMETROS.NATUREZAGLOBAL = 1 AND ");
			strSQL.AppendLine("         (DEXERCICIONATUREZA.CODFILIAL IS NULL OR DEXERCICIONATUREZA.CODFILIAL = 0)) OR ");
			strSQL.AppendLine("        ((DPARAMETROS.NATUREZAGLOBAL IS NULL OR DPARAMETROS.NATUREZAGLOBAL = 0) AND DEXERCICIONATUREZA.CODFILIAL = :CODFILIAL)) ");
			strSQL.AppendLine("   /*AND*/");

			DataSet ds = new DataSet();

			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodFilial);

			// ID_EXERCICIO becomes the key, and DESCRICAO, as column 1, is the text the summary
			// shows.
			DataTable tblResult = ds.Tables["Options"];
			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}

		/// <summary>
		/// Mirror of GetChapaOptions: lists the user's CODEXTERNO values whose CODSITUACAO is not
		/// 'D', only when RhTipoUsr is "02".
		/// </summary>
		private DataSet GetCodExternoOptions(SOLRITRAContext context)
		{
			StringBuilder strSQL = new StringBuilder();

			strSQL.AppendLine(" SELECT CODEXTERNO, CODEXTERNO ");
			strSQL.AppendLine(" FROM PEXTERNO (NOLOCK), PPESSOA (NOLOCK) ");
			strSQL.AppendLine(" WHERE PEXTERNO.CODCOLIGADA  = :CODCOLIGADA2 ");
			strSQL.AppendLine("   AND PPESSOA.CODUSUARIO    = :CODUSUARIO2 ");
			strSQL.AppendLine("   AND PEXTERNO.CODPESSOA    = PPESSOA.CODIGO ");
			strSQL.AppendLine("   AND PEXTERNO.CODSITUACAO  <> 'D' ");
			strSQL.AppendLine("   AND '02' = :TIPOUSUARIO ");
			strSQL.AppendLine("   /*AND*/");

			DataSet ds = new DataSet();

			InitServer();
			DBS.QueryFill(ds, "Options", strSQL.ToString(), context.CodColigada, context.CodUsuario, context.RhTipoUsr);

			DataTable tblResult = ds.Tables["Options"];
			// When RhTipoUsr is "01" and nothing came back, a "-1" row with the not-filled caption
			// is added, so the two lists each yield a placeholder row when the other type is
			// chosen.
			if (context.RhTipoUsr == "01" && tblResult.Rows.Count == 0)
			{
				tblResult.Rows.Add(new object[] { "-1", Resources.SLibCaptionNaoPreenchido });
			}

			if (tblResult.Columns.Count > 0)
				tblResult.PrimaryKey = new DataColumn[1] { tblResult.Columns[0] };

			return ds;
		}


        /// <summary>
        /// Given a context and a module, returns the unloaded properties according to the given module.
        /// The unloaded properties are the properties that are not match between the context and the props allowed for the given module.
        /// </summary>
        /// <param name="context"> The context with the current values of properties</param>
        /// <param name="module"> The module to be verified</param>
        /// <param name="contextRequiredProps"> The properties that are required for the given module</param>
        public string GetUnloadedProperties(SOLRITRAContext context, string module, object[] contextRequiredProps)
        {
            // Delegates entirely to the context, which decides what counts as unloaded for the
            // module.
            return context.GetUnloadedProperties(module, contextRequiredProps);
        }
    }
}
