/*
 * Serves the MDI main window: it reports database and server details, builds the menu tables
 * (modules, SQL queries, graphs, favourite RSS channels, reports and permitted menu tags), stores
 * per-user window layout blobs, keeps auto-load action preferences and reads settings from
 * GPARAMS. Most public methods call InitServer before touching DBS, and composite getters such as
 * GetInfoDBList and GetGeneralInfo just call the single getters in turn. SetAutoLoadActions runs a
 * fixed sequence: it deletes the user's temporary rows, reads existing auto-load rows, inserts the
 * missing ones (registering unknown actions in GBKACTION first) and finally updates the flag. The
 * permission module is created once per instance and reused, while the environment cache is static
 * and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using GARMEREL.Lib.Monitoring.Tracklog;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.GParams;
using GARMEREL.Lib.Server.CustomSecurity;
using GARMEREL.Lib.Version;

namespace GARMEREL.Lib.Server
{
	/// <summary>
	/// IRMMdiServer implementation.
	/// </summary>
	[SOLRITRAServerInfo("", "")]
	public class RMMdiServer : SOLRITRAServer, IRMMdiServer
	{
		#region Constants
		/// <summary>
		/// Column names read and written by ApplyResourceToSegmentAndModule on the rows GetMenuData
		/// returns.
		/// </summary>
		private const string SEGMENT_CAPTION = "SEGMENTOCAPTION";
		private const string SEGMENT_ID = "IDSEGMENTO";
		private const string MODULE_CAPTION = "MODULECAPTION";
		/// <summary>
		/// Resource key prefixes; the segment id or class name is appended, so segment id 3 gives
		/// the key "SLibSegmentResource_3".
		/// </summary>
		private const string SEGMENT_RESOURCE = "SLibSegmentResource_";
		private const string MODULE_RESOURCE = "SLibModuleResource_";
		private const string CLASS_NAME = "CLASSNAME";
		#endregion

		#region Variables
		/// <summary>
		/// Created on the first GetMenuPermissions call with that call's DBS and user, then reused
		/// by later calls on this instance.
		/// </summary>
		SOLRITRACustomPermissionModule _customPermissionModule;
		/// <summary>
		/// Static, so the cached environment flag read by IsHomologEnvironment is shared by all
		/// instances of this server.
		/// </summary>
		public static readonly IRMSCacheService CacheEnvironmentBD = CacheService.CreateCache(typeof(RMMdiServer), "SOLRITRAEnvironmentBDEnum");
		#endregion

		/// <summary>
		/// Get info from licence server.
		/// </summary>
		/// <returns>String array with 2 values(licence server info and help url)</returns>
		public string[] GetMaxStations()
		{
			InitServer();
			// Returns a fixed pair: the licence server text from resources and a help URL built
			// from the version base URL plus a fixed page path.
			return new string[] { Properties.Resources.SLibLicenceServerInfo, (SOLRITRAVersion.GetHelpVersionBaseUrl()) + "/wikihelp/GLB/GLB.LicenseServer.aspx" };
		}

		public string GetDatabaseVersion()
		{
			InitServer();
			// SQL Server yields "SQL Server <version> - <level> - <edition>" from SERVERPROPERTY,
			// Oracle yields "Oracle <version>" from V$INSTANCE, and any other database type gets
			// an empty string.
			if (DBS.DatabaseType == DatabaseType.SqlServer)
				return SOLRITRAConvert.ToString(DBS.QueryValue("", @"SELECT 'SQL Server ' +
                   CONVERT(varchar(100),SERVERPROPERTY('productversion')) + ' - ' + 
                   CONVERT(varchar(100),SERVERPROPERTY('productlevel')) + ' - ' + 
                   CONVERT(varchar(100),SERVERPROPERTY('edition'))"));
			else if (DBS.DatabaseType == DatabaseType.Oracle)
				return SOLRITRAConvert.ToString(DBS.QueryValue("", @"SELECT 'Oracle ' || VERSION FROM V$INSTANCE"));
			else
				return "";
		}

		public string GetServerName()
		{
			InitServer();
			// The connection's DataSource, which is the server or instance it points at.
			return DBS.Connection.DataSource;
		}

		public string GetDatabaseName()
		{
			InitServer();
			return DBS.Connection.Database;
		}

		public string[] GetInfoDBList()
		{
			// Each of the three getters calls InitServer itself; the array order is version,
			// server name, database name.
			return new string[] { 
					this.GetDatabaseVersion(),
					this.GetServerName(),
					this.GetDatabaseName()
				};
		}

		public string GetDatabaseNameByAlias()
		{
			InitServer();
			// Only a CorporePrincipal carries the ConnectionId needed to look up aliases; any
			// other principal falls through to an empty string.
			IPrincipal principal = Thread.CurrentPrincipal;
			if (principal is CorporePrincipal)
			{
				CorporePrincipal pr = (CorporePrincipal)principal;
				DbAliasHelper helper = new DbAliasHelper();
				DbAlias[] aliases = helper.GetDbAlias(pr.ConnectionId);
				if (aliases != null && aliases.Length > 0)
				{
					string serverName;
					string alias = "";
					// Only the first alias found is used; the server name from the out parameter
					// is discarded and only the alias text is returned.
					helper.GetServerId(aliases[0], out serverName, out alias);
					return alias;
				}
			}
			return string.Empty;
		}

		#region Model Methods
		/// <summary>
		/// Get menu tree.
		/// </summary>
		/// <param name="user">Internal user.</param>
		/// <returns></returns>
		public DataTable GetMenuData(string user)
		{
			// Boolean system parameter that decides how the permission check and the 'G' system
			// test are joined in the module query below.
			SOLRITRASystemParameter<bool> parameter = SOLRITRASystemParameter<bool>.GetParameter(SystemParameters.MdiTypeModule,
									 Properties.Resources.SLibCaptionParamMdiType,
									 SystemSourceParameters.Public,
									 Properties.Resources.SLibCaptionPublicConfig,
									 Properties.Resources.SLibDescMdiType, false, false, false);

			// SQL gives AND higher precedence than OR, so with " OR " the clause reads (ACTIVE = 1
			// AND permission flag AND EXISTS) OR CODSISTEMA = 'G', letting system 'G' modules
			// through regardless; with " AND " every condition must hold. System 'W' is excluded
			// in both cases.
			string orOperator = " OR ";
			if (parameter.Value)
				orOperator = " AND ";

			InitServer();
			// Correlated EXISTS subquery: a module passes when the user has at least one GPERMIS
			// row for its system in the current company; SQL Server limits with TOP 1 and Oracle
			// with ROWNUM = 1.
			string sql = @"SELECT TOP 1 1 FROM  GPERMIS (NOLOCK) WHERE GPERMIS.CODSISTEMA = GMODULO.CODSISTEMA AND GPERMIS.CODUSUARIO = :1 AND GPERMIS.CODCOLIGADA = :2";
			string sqlOracle = @"SELECT 1 FROM  GPERMIS (NOLOCK) WHERE GPERMIS.CODSISTEMA = GMODULO.CODSISTEMA AND GPERMIS.CODUSUARIO = :1 AND ROWNUM = 1 AND GPERMIS.CODCOLIGADA = :2";

			string sqlCommand = @"SELECT 
            GMODULO.IDSEGMENTO,	GSEGMENTO.SEGMENTOCAPTION,	GMODULO.CLASSNAME,	GMODULO.LOADORDER,	GMODULO.MODULECAPTION,	GMODULO.ACTIVE,
            GMODULO.IDSEGMENTO,	GMODULO.CODSISTEMA
          FROM	GMODULO (NOLOCK) LEFT JOIN GSEGMENTO (NOLOCK) ON GMODULO.IDSEGMENTO = GSEGMENTO.IDSEGMENTO
          WHERE	(ACTIVE = 1 AND (GMODULO.PERMISSOES IS NULL OR GMODULO.PERMISSOES = 'S') AND (EXISTS ({0})) {1} GMODULO.CODSISTEMA = 'G') AND GMODULO.CODSISTEMA != 'W'
          ORDER BY GMODULO.LOADORDER, GMODULO.MODULECAPTION	";

			// {0} receives the subquery matching the database type and {1} the chosen operator.
			sqlCommand = string.Format(sqlCommand, DBS.IsSqlServer ? sql : sqlOracle, orOperator);

			// :1 is the user and :2 the company of the current context principal.
			DataTable dataTable = DBS.QuerySelect("GMENUDATA", sqlCommand, user, SOLRITRAContextManager.Principal.CodColigada);
			// Captions are replaced in place on the same table before it is returned.
			ApplyResourceToSegmentAndModule(dataTable);

			return dataTable;
		}

		public DataTable ApplyResourceToSegmentAndModule(DataTable dataTable)
		{
			// When the resource flag is off, the table is returned untouched.
			if (SOLRITRAUtils.IsSegmentAndModuleFromResource())
			{
				foreach (DataRow dataRow in dataTable.Rows)
				{
					// A segment caption is replaced only when both the id and the caption are
					// non-null; a missing or whitespace resource keeps the database caption and
					// logs a warning naming it.
					if (DataRowHelper.GetField(dataRow, SEGMENT_ID) != DBNull.Value && DataRowHelper.GetField(dataRow, SEGMENT_CAPTION) != DBNull.Value)
					{
						string segmentResource = GARMEREL.Lib.Server.Properties.Resources.ResourceManager.GetString(string.Format("{0}{1}", SEGMENT_RESOURCE, dataRow[SEGMENT_ID]));
						if (!string.IsNullOrWhiteSpace(segmentResource))
						{
							dataRow[SEGMENT_CAPTION] = segmentResource;
						}
						else
						{
							SOLRITRATracklog.Warning(LogOption.None, TargetLog.Winforms.Mdi.Traducao, string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibSegmentResourceNotFound, dataRow[SEGMENT_CAPTION]));
						}
					}

					// Module captions are keyed by CLASSNAME rather than by an id, e.g.
					// "SLibModuleResource_" followed by the class name.
					if (DataRowHelper.GetField(dataRow, MODULE_CAPTION) != DBNull.Value && DataRowHelper.GetField(dataRow, CLASS_NAME) != DBNull.Value)
					{
						string moduleResource = GARMEREL.Lib.Server.Properties.Resources.ResourceManager.GetString(string.Format("{0}{1}", MODULE_RESOURCE, dataRow[CLASS_NAME]));
						if (!string.IsNullOrWhiteSpace(moduleResource))
						{
							dataRow[MODULE_CAPTION] = moduleResource;
						}
						else
						{
							SOLRITRATracklog.Warning(LogOption.None, TargetLog.Winforms.Mdi.Traducao, string.Format(GARMEREL.Lib.Server.Properties.Resources.SLibModuleResourceNotFound, dataRow[MODULE_CAPTION]));
						}
					}
				}
			}

			return dataTable;
		}

		/// <summary>
		/// Applies the table overload to every table and returns the same DataSet object.
		/// </summary>
		public DataSet ApplyResourceToSegmentAndModule(DataSet dataSet)
		{
			foreach (DataTable dataTable in dataSet.Tables)
			{
				ApplyResourceToSegmentAndModule(dataTable);
			}
			return dataSet;
		}

		/// <summary>
		/// Get sql query menu.
		/// </summary>
		/// <param name="codColigada">Company identification.</param>
		/// <param name="codAplicacao">Application</param>
		/// <returns>DataTable with sql queries.</returns>
		public DataTable GetMenuSQLData(int codColigada, string codAplicacao)
		{
			// Delegates to a separately created SQL execution server, which is disposed when the
			// query returns; rows are those of the given company plus those with company 0.
			using (IRMSConsSQLExecServer ConsSQLExecServer = SOLRITRABroker.CreateServer<IRMSConsSQLExecServer>("SOLRITRAConsSQLExecServer"))
			{
				return ConsSQLExecServer.ExecSQL(@"SELECT CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO
              FROM GCONSSQL (NoLock) 
              WHERE DISPONIVELMENU = 1
                AND ((CODCOLIGADA = :1) OR (CODCOLIGADA = 0))
                AND APLICACAO = :2", codColigada, codAplicacao, SOLRITRAContextManager.Principal.ExternalUser, codColigada, codAplicacao);
			}
		}

		/// <summary>
		/// Get graphs menu.
		/// </summary>
		/// <param name="codColigada">Company identification.</param>
		/// <returns>DataTable with graphs.</returns>
		public DataTable GetMenuGraphData(int codColigada)
		{
			this.InitServer();
			// Same company rule as the SQL query menu: the given company or company 0, limited to
			// graphs flagged for the menu.
			DataTable dataTable = DBS.QuerySelect("GMENUGRAPHDATA", @"SELECT CODCOLIGADA, ID, NOME
          FROM GGRAFICO (NoLock)
          WHERE DISPONIVELMENU = 1
          AND ((CODCOLIGADA = :1) OR (CODCOLIGADA = 0))", codColigada);
			return dataTable;
		}

		/// <summary>
		/// Get RSS Canal menu.
		/// </summary>
		/// <param name="codUsuario">User code.</param>
		/// <returns>DataTable with rss channel.</returns>
		public DataTable GetMenuMyChannelsData(string codUsuario)
		{
			this.InitServer();
			// Only channels the user marked as favourite ('T') are returned.
			DataTable dataTable = DBS.QuerySelect("GRSSCANALUSUARIO", @"SELECT IDCANAL, TITULOCANAL
          FROM GRSSCANALUSUARIO (NoLock)
          WHERE FAVORITO = 'T'
          AND CODUSUARIO = :CODUSUARIO", codUsuario);
			return dataTable;
		}

		/// <summary>
		/// Get reports menu.
		/// </summary>
		/// <param name="codColigada">Company identification</param>
		/// <param name="codAplication">Application</param>
		/// <returns>DataTable with reports.</returns>
		public DataTable GetMenuReportsData(int codColigada, string codAplicacao)
		{
			this.InitServer();
			// Reports of the given application for the company or company 0, flagged for the menu
			// and ordered by code, without checking the user's profiles.
			DataTable dataTable = DBS.QuerySelect("GMENUREPORTDATA",
				@"SELECT CODCOLIGADA, ID, CODIGO, DESCRICAO
           FROM  RRPTREPORT (NoLock)
           WHERE ((RRPTREPORT.CODCOLIGADA = :CODCOLIGADA) OR (RRPTREPORT.CODCOLIGADA = 0))
            AND RRPTREPORT.CODAPLICACAO = :CODAPLICACAO
            AND RRPTREPORT.DISPONIVELMENU = 1 ORDER BY CODIGO",
				codColigada,
				codAplicacao);
			return dataTable;
		}


		/// <summary>
		/// Get reports menu.
		/// </summary>
		/// <param name="codColigada">Company identification</param>
		/// <param name="codAplication">Application</param>
		/// <param name="codUsuario">codUsuario</param>
		/// <returns>DataTable with reports.</returns>
		public DataTable GetMenuReportsData(int codColigada, string codAplicacao, string codUsuario)
		{
			this.InitServer();
			// A report passes when one of the user's profiles has an emission level at or above
			// the report's access level (null counts as 1, so any level of 1 or more passes), when
			// the report has no group, or when the user is a supervisor for the company and
			// system. Grouping per report collapses several matching profiles into one row,
			// keeping the highest alteration level.
			DataTable dataTable = DBS.QuerySelect("GMENUREPORTDATA",

				@"SELECT	RRPTREPORT.CODCOLIGADA, RRPTREPORT.ID, RRPTREPORT.CODIGO, RRPTREPORT.DESCRICAO, 
          (SELECT GCOLIGADA.NOMEFANTASIA FROM GCOLIGADA WHERE GCOLIGADA.CODCOLIGADA = RRPTREPORT.CODCOLIGADA ) AS NOMEFANTASIA,
          (SELECT GSISTEMA.DESCRICAO FROM GSISTEMA WHERE GSISTEMA.CODSISTEMA = RRPTREPORT.CODAPLICACAO) AS DESCRICAOSISTEMA,
          RRPTREPORT.GRUPO, RRPTREPORT.TIPO, RRPTREPORT.DATACRIACAO, RRPTREPORT.NIVELACESSO,
          MAX ( RPERMIS.NIVELALTERACAO ) AS NIVELALTERACAO, RRPTREPORT.DISPONIVELMENU, RRPTREPORT.GUID, RRPTREPORT.VERSAO

        FROM    RRPTREPORT
          JOIN GUSRPERFIL ON
          GUSRPERFIL.CODUSUARIO = :1 AND RRPTREPORT.DISPONIVELMENU = 1
          AND GUSRPERFIL.CODCOLIGADA = CASE RRPTREPORT.CODCOLIGADA WHEN 0 THEN GUSRPERFIL.CODCOLIGADA ELSE RRPTREPORT.CODCOLIGADA END
          AND	GUSRPERFIL.CODSISTEMA = RRPTREPORT.CODAPLICACAO

        LEFT JOIN RPERMIS ON
          RPERMIS.GRUPORELAT = RRPTREPORT.GRUPO
          AND RPERMIS.CODSISTEMA = RRPTREPORT.CODAPLICACAO
          AND GUSRPERFIL.CODPERFIL = RPERMIS.CODPERFIL
          AND GUSRPERFIL.CODSISTEMA = RPERMIS.CODSISTEMA

        WHERE	((GUSRPERFIL.CODPERFIL = RPERMIS.CODPERFIL AND RRPTREPORT.GRUPO = RPERMIS.GRUPORELAT AND 
          RPERMIS.NIVELEMISSAO >= COALESCE ( RRPTREPORT.NIVELACESSO, 1 )) OR RRPTREPORT.GRUPO IS NULL OR
          EXISTS (SELECT SUPERVISOR FROM GPERMIS WHERE GPERMIS.CODCOLIGADA = :2
          AND GPERMIS.CODSISTEMA = :3 AND GPERMIS.CODUSUARIO = :1
          AND GPERMIS.SUPERVISOR = 1))
          AND RRPTREPORT.CODAPLICACAO = :3
          AND (RRPTREPORT.CODCOLIGADA = 0 Or RRPTREPORT.CODCOLIGADA = :2)
          /*and*/
        GROUP BY RRPTREPORT.CODCOLIGADA, RRPTREPORT.CODAPLICACAO, RRPTREPORT.ID, RRPTREPORT.CODIGO, RRPTREPORT.DESCRICAO, 
          RRPTREPORT.GRUPO, RRPTREPORT.TIPO, RRPTREPORT.DATACRIACAO, RRPTREPORT.NIVELACESSO,
          RRPTREPORT.DISPONIVELMENU, RRPTREPORT.GUID, RRPTREPORT.VERSAO

        ORDER BY RRPTREPORT.CODIGO", codUsuario, codColigada, codAplicacao);
			return dataTable;
		}

		/// <summary>
		/// Search the user profile permissions
		/// </summary>
		/// <param name="codColigada">External company identification</param>
		/// <param name="codUsuario">Internal user identification</param>
		/// <param name="codSistema">Code system</param>
		/// <returns></returns>
		public System.Collections.Generic.IEnumerable<int> GetMenuPermissions(int codColigada, string codUsuario, string codSistema)
		{
			this.InitServer();

			var ret = new List<int>();

			// Lazy creation: only the first call's user feeds the permission module; later calls
			// reuse it.
			_customPermissionModule = _customPermissionModule ?? new SOLRITRACustomPermissionModule(DBS, codUsuario);

			// Tags in this list are dropped from the results of both queries below.
			var blockList = _customPermissionModule.GetBlockedMenuTags();

			// Only authorisation rows whose PERMISSOES starts with '*' count; Oracle has no LEFT
			// function, so SUBSTR is used there.
			string where = @"LEFT(GAUTZMENU.PERMISSOES, 1) = '*'";

			if (DBS.IsOracle)
				where = @"SUBSTR(GAUTZMENU.PERMISSOES, 1, 1) = '*'";

			using (var saml = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
			{
				// First query: tags from every active profile of the user in the company, across
				// systems. When SAML integration is off, tags are limited to 100025 or values
				// above 800000000; when it is on, that filter is left out.
				string sql = string.Format(@"SELECT DISTINCT GAUTZMENU.TAGMENU
            FROM GAUTZMENU  (NOLOCK), 
                 GUSRPERFIL (NOLOCK), 
                 GPERFIL    (NOLOCK)
            WHERE 
                 GUSRPERFIL.CODCOLIGADA = :CODCOLIGADA AND 
                 GAUTZMENU.CODSISTEMA = GUSRPERFIL.CODSISTEMA AND 
                 GAUTZMENU.CODPERFIL = GUSRPERFIL.CODPERFIL AND 
                 GAUTZMENU.CODSISTEMA = GPERFIL.CODSISTEMA AND 
                 GAUTZMENU.CODPERFIL = GPERFIL.CODPERFIL AND 
                 GPERFIL.STATUS = 1 AND 
                 {0}
                 {1} AND
                 GUSRPERFIL.CODUSUARIO = :CODUSUARIO", saml.UseSAMLIntegration() ? string.Empty : "(GAUTZMENU.TAGMENU = 100025 OR GAUTZMENU.TAGMENU > 800000000) AND", where);

				using (var readerPerfil = DBS.QueryReader(sql, codColigada, codUsuario))
				{
					// The cursor is opened before reading and closed after the loop; the tag is
					// read as an int from the first column.
					readerPerfil.OpenCursor();
					while (readerPerfil.Read())
					{
						var tagMenu = readerPerfil.Row.Field<int>(0);
						if (!blockList.Contains(tagMenu))
							ret.Add(tagMenu);
					}
					readerPerfil.CloseCursor();
				}

				// Second query runs only when a system code is given and adds that system's tags
				// up to 800000000. Each query is DISTINCT on its own, but a tag returned by both
				// is added twice.
				if (!string.IsNullOrWhiteSpace(codSistema))
				{
					sql = string.Format(@"SELECT DISTINCT GAUTZMENU.TAGMENU
              FROM GAUTZMENU (NOLOCK)
             WHERE GAUTZMENU.CODSISTEMA = :CODSISTEMA1 AND 
                   GAUTZMENU.TAGMENU <= 800000000 AND 
                   {0} AND
                   CODPERFIL IN (
                                  SELECT CODPERFIL 
                                    FROM GUSRPERFIL (NOLOCK) 
                                   WHERE CODSISTEMA = :CODSISTEMA2 AND 
                                         CODUSUARIO = :CODUSUARIO AND 
                                         CODCOLIGADA = :CODCOLIGADA 
                                )", where);
					// Values follow the placeholder order: system code twice, then user, then
					// company.
					using (var readerSistema = DBS.QueryReader(sql, codSistema, codSistema, codUsuario, codColigada))
					{
						readerSistema.OpenCursor();
						while (readerSistema.Read())
						{
							var tagMenu = readerSistema.Row.Field<int>(0);
							if (!blockList.Contains(tagMenu))
								ret.Add(tagMenu);
						}
						readerSistema.CloseCursor();
					}
				}
			}

			return ret;
		}

		#endregion

		/// <summary>
		/// Save MDI Information
		/// </summary>
		/// <param name="usuario"></param>
		/// <param name="nome"></param>
		/// <param name="info"></param>
		public void SaveMDIInfo(string usuario, string nome, byte[] info)
		{
			InitServer();
			// Reads the existing row for this user and name so the same table can be used for
			// either insert or update.
			DataTable table = DBS.QuerySelect("GMDIINFO", @"SELECT *
              FROM GMDIINFO (NoLock)
             WHERE CODUSUARIO = :CODUSUARIO
               AND NOME = :NOME", usuario, nome);

			// No row yet means a new record with user, name and blob; otherwise only INFO is
			// overwritten. QueryUpdateTable then writes whichever change was made.
			if (table.Rows.Count == 0)
			{
				DataRow row = table.NewRow();
				row["CODUSUARIO"] = usuario;
				row["NOME"] = nome;
				row["INFO"] = info;
				table.Rows.Add(row);
			}
			else
				table.Rows[0]["INFO"] = info;

			DBS.QueryUpdateTable(table, DbServices.UpdateMode.Auto);
		}


		/// <summary>
		/// Get Mdi Information.
		/// </summary>
		/// <param name="usuario"></param>
		/// <param name="nome"></param>
		/// <returns></returns>
		public byte[] GetMDIInfo(string usuario, string nome)
		{
			InitServer();
			// Returns the stored layout blob for the user and name, cast straight to a byte array.
			return (byte[])DBS.QueryValue(null, @"SELECT INFO 
              FROM GMDIINFO (NoLock)
              WHERE CODUSUARIO = :CODUSUARIO
                AND NOME = :NOME", usuario, nome);
		}

		/// <summary>
		/// Get user info
		/// </summary>
		/// <param name="codColigada">Company identification.</param>
		/// <param name="user">User identification.</param>
		/// <returns>DataTable with cgc, user name, email and databasetype.</returns>
		public DataTable GetUserInfo(int codColigada, string user)
		{
			this.InitServer();
			// The flag is saved and restored in finally, so it goes back to its earlier value even
			// when the query throws.
			bool oldSkipSchemaFromProvider = DBS.SkipSchemaFromProvider;
			DBS.SkipSchemaFromProvider = true;
			try
			{
				// LEFT JOINs keep the company row when the user has no profile there (NOME and
				// EMAIL come back null); GPARAMS is cross-joined to add VERSAOBASE, and DISTINCT
				// collapses duplicates caused by several profiles.
				DataTable dataTable = DBS.QuerySelect("GUSUARIO", @"SELECT  DISTINCT GCOLIGADA.CGC,
                  GUSUARIO.NOME,
                  GUSUARIO.EMAIL,
                  GPARAMS.VERSAOBASE
          FROM    GCOLIGADA (NoLock) 
                    LEFT JOIN GUSRPERFIL (NoLock) 
                      ON GUSRPERFIL.CODCOLIGADA = GCOLIGADA.CODCOLIGADA
                     AND GUSRPERFIL.CODUSUARIO = :1
                    LEFT JOIN GUSUARIO (NoLock) 
                      ON GUSUARIO.CODUSUARIO = GUSRPERFIL.CODUSUARIO,
                  GPARAMS (NoLock)
          WHERE GCOLIGADA.CODCOLIGADA = :2 ", user, codColigada);

				// Every row gets the database type name, e.g. "SqlServer" or "Oracle", as text.
				dataTable.Columns.Add("DATABASETYPE", typeof(string));

				foreach (DataRow dataRow in dataTable.Rows)
				{
					dataRow["DATABASETYPE"] = DBS.DatabaseType.ToString();
				}

				return dataTable;
			}
			finally
			{
				DBS.SkipSchemaFromProvider = oldSkipSchemaFromProvider;
			}
		}

		/// <summary>
		/// Get Web Service Address
		/// </summary>
		/// <returns></returns>
		public string GetWebServiceAddress()
		{
			this.InitServer();
			// The params module is created through the broker and must be given DBS before
			// CachedGParams is read; an unset address becomes an empty string.
			IGParamsModule gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
			gparams.SetDbServices(DBS);
			return SOLRITRAConvert.ToString(gparams.CachedGParams.Resourcews, string.Empty);
		}

		/// <summary>
		/// Indicates whether is to use the Web Service or not.
		/// </summary>
		/// <returns></returns>
		public bool GetWebServiceEnabled()
		{
			InitServer();
			IGParamsModule params1 = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
			params1.SetDbServices(DBS);
			// An unset value counts as disabled.
			return SOLRITRAConvert.ToBoolean(params1.CachedGParams.Resourcewsenabled, false);
		}

		/// <summary>
		/// Get information about the webservices address and user logged
		/// </summary>
		/// <returns></returns>
		public Dictionary<string, object> GetInfoWebServicesAndUser(int coligadadeCode, string userCode)
		{
			// Each entry calls its own getter, so InitServer runs once for each of them; the keys
			// are read by clients exactly as spelled here.
			return new Dictionary<string, object>()
			{
				{ "InfoWebServiceEnabled", GetWebServiceEnabled() },
				{ "InfotWebServiceAddress", GetWebServiceAddress() },
				{ "InfoUser", GetUserInfo(coligadadeCode, userCode) }
			};
		}

		/// <summary>
		/// Indicates whether the MdiItem analyse predictive is enabled
		/// </summary>
		/// <returns></returns>
		public bool GetAnalisePreditivaEnabled()
		{
			this.InitServer();
			IGParamsModule params1 = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
			params1.SetDbServices(DBS);
			// An unset value counts as disabled.
			return SOLRITRAConvert.ToBoolean(params1.CachedGParams.Habilitaranalisepreditiva, false);
		}

		public DataTable GetAutoLoadActions(string codUsuario)
		{
			InitServer();

			// Collects action ids flagged for auto-load from the user's own rows, from the shared
			// '$Corpore$Defaults$' rows and from temporary rows last modified by this user; GROUP
			// BY removes ids that appear in more than one of these sets.
			return DBS.QuerySelect("GBKACTION",
				@"SELECT ACTIONID
									FROM GUSRACTIONPREF (NoLock) 
									WHERE AUTOLOAD = 1
									AND (CODUSUARIO = :CODUSUARIO
									OR CODUSUARIO = '$Corpore$Defaults$'
									OR (CODUSUARIO = '$Corpore$Temporary$' AND RECMODIFIEDBY = :CODUSUARIO))
									GROUP BY ACTIONID", codUsuario);
		}

		/// <summary>
		/// Set actions to loaded automatically.
		/// </summary>
		/// <param name="codUsuario">User identification.</param>
		/// <param name="actionNames">Action names.</param>
		public void SetAutoLoadActions(string codUsuario, string[] actionNames)
		{
			InitServer();
			// Temporary rows are deleted before the empty-list check, so passing null or an empty
			// array just clears this user's temporary auto-load actions.
			CleanAllTemporaryActions(codUsuario);
			if ((actionNames == null) || (actionNames.Length == 0))
				return;
			// Parameter layout shared by the three helpers: [user, temporary marker, action0,
			// action1, ...]; for actions "A" and "B" it is [user, "$Corpore$Temporary$", "A",
			// "B"].
			object[] sqlParams = new object[actionNames.Length + 2];
			sqlParams[0] = codUsuario;
			sqlParams[1] = "$Corpore$Temporary$";
			Array.Copy(actionNames, 0, sqlParams, 2, actionNames.Length);
			// Order matters: existing rows are read first so the insert step only adds the missing
			// actions, and the final update then flags every listed action.
			DataTable DtSqlSelect = GetActionTemporaryAsAutoLoad(actionNames, sqlParams);
			InsertInexistentTemporaryAutoLoadActions(actionNames, sqlParams, DtSqlSelect);
			MarkActionsAsTemporaryAutoLoad(actionNames, sqlParams);
		}

		private bool HasAnyRegisterInGBKAction(string actionName)
		{
			// True when GBKACTION already has a row for this action id.
			return DBS.QueryFind("Select 1 From GBKACTION Where IDACTION = :IDACTION", actionName);
		}

		/// <summary>
		/// "Act?x=1" gives "Act"; a name without '?' is returned unchanged.
		/// </summary>
		private string ExtractActionName(string action)
		{
			if (action.Contains("?"))
				action = action.Split('?')?[0];

			return action;
		}

		/// <summary>
		/// "Act?x=1" gives "x=1"; no '?', or only blanks after it, gives an empty string. With
		/// several '?' only the text between the first and second is kept.
		/// </summary>
		private string ExtractActionParameters(string action)
		{
			if (action.Contains("?"))
				action = action.Split('?')?[1];
			else
				action = string.Empty;

			if (string.IsNullOrEmpty(action?.Trim()))
				return string.Empty;

			return action;
		}

		private bool ValidateActionInsertion(string ActionId, SOLRITRAAction action, Type actionType)
		{
			// Insertion is refused for a blank id, a null action or a null type.
			if (string.IsNullOrEmpty(ActionId?.Trim()))
				return false;

			if (action == null)
				return false;

			if (actionType == null)
				return false;

			return true;
		}

		private void InsertAction(string ActionId, string codUsuario)
		{
			// Parameters after '?' are stripped so the broker receives the plain action name.
			ActionId = ExtractActionName(ActionId);
			SOLRITRAAction action = SOLRITRABroker.CreateAction(ActionId, null);
			Type actionType = action.GetType();

			if (!ValidateActionInsertion(ActionId, action, actionType))
				return;

			// The trimmed caption is used as the description, falling back to the action id when
			// the caption is blank.
			string description = string.IsNullOrEmpty(action?.Caption?.Trim()) ? ActionId : action?.Caption?.Trim();
			string className = actionType.FullName;
			// Module.Name is the file name of the module that defines the action type, stored as
			// its assembly name.
			string nomeModulo = actionType.Module?.Name;
			string codSistema = action.Module;
			string tipo = GetActionSubType(actionType);

			// Values follow the placeholder order of GetActionInsertionSql; the user fills both
			// the created-by and modified-by columns.
			DBS.QueryExec(GetActionInsertionSql(),
							  ActionId,					// :IDACTION
							  description,              // :DESCRICAO
							  ActionId,                 // :APELIDO
							  codSistema,               // :CODSISTEMA
							  tipo,                     // :TIPO
							  className,                // :NOMECLASSE
							  nomeModulo,               // :NOMEASSEMBLY
							  codUsuario,               // :RECCReatedBy
							  codUsuario);               // :RECModifiedBy
		}

		private string GetActionSubType(Type type)
		{
			// Interfaces are matched by name, ignoring case, rather than by type identity.
			bool isView = type.GetInterface(typeof(IRMSActionView).Name, true) != null;
			bool isWebView = type.GetInterface(typeof(IRMSActionWebView).Name, true) != null;
			bool isServ = type.GetInterface(typeof(IRMSActionServ).Name, true) != null;
			bool isWord = type.GetInterface(typeof(IRMSActionWord).Name, true) != null;
			bool isExcel = type.GetInterface(typeof(IRMSActionExcel).Name, true) != null;
			bool isOutlook = type.GetInterface(typeof(IRMSActionOutlook).Name, true) != null;
			bool isProcess = type.GetInterface(typeof(IRMSProcess).Name, true) != null;

			// The first match wins in this order, so a type that is both a view and a process is
			// typed "P"; a type with none of these interfaces gets an empty string.
			if (isServ || isProcess)
				return "P";
			else if (isView)
				return "V";
			else if (isWebView)
				return "W";
			else if (isWord)
				return "R";
			else if (isExcel)
				return "E";
			else if (isOutlook)
				return "O";

			return string.Empty;
		}

		private string GetActionInsertionSql()
		{
			// Insert text for a new GBKACTION row; the nine values are supplied by InsertAction in
			// placeholder order, and both timestamps use $DATE.
			string sql = @"INSERT INTO GBKACTION (
                          IDACTION, 
                          DESCRICAO,
                          APELIDO, 
                          CODSISTEMA,
                          TIPO,
                          NOMECLASSE,
                          NOMEASSEMBLY,
                          RECCREATEDBY, 
                          RECCREATEDON, 
                          RECMODIFIEDBY, 
                          RECMODIFIEDON)
                      VALUES (:IDACTION, 
                              :DESCRICAO, 
                              :APELIDO,
                              :CODSISTEMA,
                              :TIPO,
                              :NOMECLASSE,
                              :NOMEASSEMBLY,
                              :RECCREATEDBY, 
                              $DATE, 
                              :RECMODIFIEDBY, 
                              $DATE)";
			return sql;
		}

		private void InsertInexistentTemporaryAutoLoadActions(string[] actionNames, object[] sqlParams, DataTable DtSqlSelect)
		{
			// Only actions with no auto-load row yet are inserted.
			List<string> compare = CompareAndRemoveExistingAutoLoadActions(actionNames, DtSqlSelect);
			foreach (string ActionId in compare)
				if (ActionId != "GlbActionStartup" && !string.IsNullOrEmpty(ActionId))
				{
					// An action unknown to GBKACTION is registered first, looked up by its name
					// without parameters, while the preference row keeps the full string including
					// parameters.
					if (!HasAnyRegisterInGBKAction(ExtractActionName(ActionId)))
					{
						InsertAction(ActionId, sqlParams[0].ToString());
					}
					// New preference rows belong to the temporary marker user, with AUTOLOAD = 1,
					// FIXO = 0, null access history, and the real user as creator and modifier.
					DBS.QueryExec(@"INSERT INTO GUSRACTIONPREF (CODUSUARIO,ACTIONID,ULTIMOACESSO,PENULTIMOACESSO,
																ANTEPENULTIMOACESSO,NUMEROACESSOS,FIXO,AUTOLOAD,
																RECCREATEDBY,RECCREATEDON,RECMODIFIEDBY,RECMODIFIEDON)
						VALUES(:CODUSUARIOTEMP, :IDACTION, NULL, NULL, NULL, NULL, 0, 1, :CODUSUARIO, $DATE, :CODUSUARIO, $DATE)", sqlParams[1], ActionId, sqlParams[0]);
				}
		}

		private static List<string> CompareAndRemoveExistingAutoLoadActions(string[] actionNames, DataTable DtSqlSelect)
		{
			// Works on a copy, so the caller's array is unchanged; for ["A", "B", "C"] with an
			// existing row for "A", the result is ["B", "C"].
			List<string> compare = new List<string>(actionNames);

			foreach (DataRow row in DtSqlSelect.Rows)
				compare.Remove(row["ACTIONID"].ToString());

			return compare;
		}

		private DataTable GetActionTemporaryAsAutoLoad(string[] actionNames, object[] sqlParams)
		{
			StringBuilder sqlBld = new StringBuilder(@"SELECT CODUSUARIO, ACTIONID FROM GUSRACTIONPREF 
																 WHERE AUTOLOAD = 1
																 AND (CODUSUARIO = :CODUSUARIO1 OR CODUSUARIO = :CODUSUARIO2) AND (");
			// Builds an OR chain with one numbered placeholder per action, e.g. two actions give
			// "(ACTIONID = :ACTIONID0 OR ACTIONID = :ACTIONID1)"; the caller has already returned
			// on an empty list, so the parentheses are never empty.
			for (int i = 0; i < actionNames.Length; i++)
			{
				if (i > 0)
					sqlBld.Append(" OR ");
				sqlBld.AppendFormat("ACTIONID = :ACTIONID{0}", i);
			}
			sqlBld.Append(")");



			// The shared array binds the user to :CODUSUARIO1, the temporary marker to
			// :CODUSUARIO2 and each action to its numbered placeholder.
			return DBS.QuerySelect("GUSACTIONPREF", sqlBld.ToString(), sqlParams);
		}

		private void MarkActionsAsTemporaryAutoLoad(string[] actionNames, object[] sqlParams)
		{
			StringBuilder sqlStrBldr = new StringBuilder(@"UPDATE GUSRACTIONPREF 
             SET AUTOLOAD = 1, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE
          WHERE CODUSUARIO = :CODUSUARIO AND (");

			// Same OR chain as the select. By array position, the user fills :RECMODIFIEDBY and
			// the temporary marker fills :CODUSUARIO.
			for (int i = 0; i < actionNames.Length; i++)
			{
				if (i > 0)
					sqlStrBldr.Append(" OR ");
				sqlStrBldr.AppendFormat("ACTIONID = :ACTIONID{0}", i);
			}
			sqlStrBldr.Append(")");
			DBS.QueryExec(sqlStrBldr.ToString(), sqlParams);
		}

		private void CleanAllTemporaryActions(string codUsuario)
		{
			// Only temporary-marker rows last modified by this user are deleted; the user's own
			// rows and the shared defaults are kept.
			DBS.QueryExec(@"DELETE GUSRACTIONPREF 
                          WHERE AUTOLOAD = 1 AND CODUSUARIO = :CORPORETEMP 
                          AND RECMODIFIEDBY = :CODUSUARIO", "$Corpore$Temporary$", codUsuario);
		}

		/// <summary>
		/// Indicates how the logo will display in MDI, there are three options:
		/// 1 = CORPORE_DEFAULT         - ICONE CORPORE
		/// 2 = FROM_DATABASE           - ICONE RECUPERADO DO BANCO DE DADOS
		/// 3 = FROM_INTERNET           - ICONE CORPORE CASO NAO ENCONTRAR A IMAGEM NA URL CONFIGURADA
		/// </summary>
		/// <returns></returns>
		public int GetTypeLogo()
		{
			InitServer();
			IGParamsModule gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
			gparams.SetDbServices(DBS);
			// An unset setting falls back to 1.
			return SOLRITRAConvert.ToInt32(gparams.CachedGParams.Typecustomlogo, 1);
		}

		/// <summary>
		/// Update of logo display in MDI
		/// </summary>
		/// <param name="type">
		/// 1 = CORPORE_DEFAULT         - ICONE CORPORE
		/// 2 = FROM_DATABASE           - ICONE RECUPERADO DO BANCO DE DADOS
		/// 3 = FROM_INTERNET           - ICONE CORPORE CASO NAO ENCONTRAR A IMAGEM NA URL CONFIGURADA
		/// </param>
		/// <param name="codUsuario"></param>
		public void SetTypeLogo(int type, string codUsuario)
		{
			InitServer();
			// The UPDATE has no WHERE clause, so the logo type and audit columns are written on
			// every GPARAMS row.
			DBS.QueryExec(@"UPDATE GPARAMS SET RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE,  TYPECUSTOMLOGO = :TYPECUSTOMLOGO", codUsuario, type);

			try
			{
				// The params cache is cleared so later CachedGParams reads see the new type; any
				// failure here is swallowed, and the update already executed stays in place.
				using (IGParamsCacheManagement paramsModule = this.CreateModule<IGParamsCacheManagement>("GPARAMSModule"))
				{
					paramsModule.ClearCache();
				}
			}
			catch
			{
				//ignore
			}
		}

		/// <summary>
		/// Metadado para a montagem dos projetos à partir do MDI(GPMODBTN)
		/// </summary>
		/// <param name="actionModuleName"></param>
		/// <returns></returns>
		public DataSet GetMetadataMenu(string actionModuleName)
		{
			InitServer();
			DataSet dataSet = new DataSet();

			// Active projects linked to menu entries of the given class name, wrapped in a new
			// DataSet as its only table.
			DataTable dataTable = DBS.QuerySelect("GMDPROJETOMENU", @"SELECT MENUPAI, GMDPROJETO.CODIGO, GMDPROJETO.ROTULO, GMDPROJETO.ICONE, GMDPROJETO.IDSEGURANCA
            FROM GMDPROJETOMENU (NOLOCK), GMDPROJETO (NOLOCK)
              WHERE GMDPROJETOMENU.CODPROJETO = GMDPROJETO.CODIGO
              AND GMDPROJETO.ATIVO = 1
              AND NOMECLASSE = :NOMECLASSE", actionModuleName);

			dataSet.Tables.Add(dataTable);

			return dataSet;
		}

		/// <summary>
		/// Returns the information needed to show the initial screen, based on action module name(asp.net) and action name(winforms).
		/// </summary>
		/// <param name="actionModuleName"></param>
		/// <returns></returns>
		public DataTable GetModuleControllerInfo(string actionModuleName)
		{
			InitServer();

			// SQL Server returns at most one row, the one with the lowest IDSEGMENTO; the Oracle
			// variant returns every match in that order, so the first row is the same in both. The
			// inner join drops modules whose system is missing from GSISTEMA.
			string sqlSqlServer = @"select TOP 1 GMODULO.CLASSNAME, GMODULO.MODULECAPTION, GSISTEMA.DESCRICAO from GMODULO (NOLOCK) 
                inner join GSISTEMA (NOLOCK) ON  GMODULO.CODSISTEMA = GSISTEMA.CODSISTEMA
                where GMODULO.CLASSNAME = :CLASSNAME 
                ORDER BY GMODULO.IDSEGMENTO";

			string sqlOracle = @"SELECT GMODULO.CLASSNAME, GMODULO.MODULECAPTION, GSISTEMA.DESCRICAO
                FROM   GMODULO, GSISTEMA
                WHERE  ( GMODULO.CODSISTEMA = GSISTEMA.CODSISTEMA and GMODULO.CLASSNAME = :CLASSNAME )
                ORDER  BY GMODULO.IDSEGMENTO ";

			DataTable dataTable = DBS.QuerySelect("GSISTEMA", DBS.IsSqlServer ? sqlSqlServer : sqlOracle, actionModuleName);

			return dataTable;
		}

		/// <summary>
		/// Get company name based on code
		/// </summary>
		/// <param name="codColigada"></param>
		/// <returns></returns>
		public string GetColigadaNomeFantasia(int codColigada)
		{
			InitServer();

			// Returns the trade name for the company code, converted with ToString.
			return DBS.QueryValue(string.Empty, @"SELECT NOMEFANTASIA FROM GCOLIGADA WHERE CODCOLIGADA = :CODCOLIGADA", codColigada).ToString();
		}

		public System.Version GetOperationSystemVersion()
		{
			// Reads the operating system version from the hardware info singleton; InitServer is
			// not called.
			return SOLRITRAHardwareInfo.Instance.OperationSystemVersion;
		}

		/// <summary>
		/// Get the environment based on the environment parameter.
		/// </summary>
		/// <returns>1 = Production; 2 = Homolog.</returns>
		public SOLRITRAEnvironmentBDEnum GetEnvironmentDB()
		{
			this.InitServer();
			var gparams = SOLRITRABroker.CreateObject<IGParamsModule>("GPARAMSModule");
			gparams.SetDbServices(DBS);
			// An unset value falls back to PRODUCTION before the short is cast to the enum.
			return (SOLRITRAEnvironmentBDEnum)SOLRITRAConvert.ToInt16(gparams.CachedGParams.Environment, (short)SOLRITRAEnvironmentBDEnum.PRODUCTION);
		}

		/// <summary>
		/// Indicates whether the environment is homolog.
		/// Caches the result.
		/// In case of a new query it updates the cache.
		/// </summary>
		/// <returns></returns>
		public bool IsHomologEnvironment()
		{
			string key = "EnvironmentBD";

			// Only the first call that misses the cache queries GPARAMS; after that the stored
			// flag is returned, for every instance, while the entry stays in the cache.
			if (CacheEnvironmentBD.Contains<bool>(key))
				return CacheEnvironmentBD.Get<bool>(key);

			var isHomology = SOLRITRAEnvironmentBDEnum.HOMOLOG == GetEnvironmentDB();
			CacheEnvironmentBD.Put<bool>(key, isHomology);

			return isHomology;
		}

		public Dictionary<string, object> GetGeneralInfo()
		{
			// Bundles five getters under fixed keys; each getter runs InitServer itself.
			return new Dictionary<string, object>()
			{
				{ "MaxStations", GetMaxStations() },
				{ "DatabaseVersion", GetDatabaseVersion() },
				{ "ServerName", GetServerName() },
				{ "DatabaseName", GetDatabaseName() },
				{ "DatabaseNameByAlias", GetDatabaseNameByAlias() }
			};
		}

		public Dictionary<string, object> GetServerPropertiesToMDIMain(params string[] methodsName)
		{
			var dic = new Dictionary<string, object>();

			// Each module and server is disposed right after its single call; the method names are
			// passed unchanged to the SAML integration query.
			using (var insideValrelin = this.CreateModule<SOLRITRAInsideValrelinMod>())
			{
				dic.Add("InsideValrelin", insideValrelin.IsEnvironmentInternal());
			}

			using (var saml = SOLRITRABroker.CreateServer<IRMSSAMLIntegration>("RMSSAMLIntegration"))
			{
				dic.Add("IntegrationInfo", saml.GetIntegrationInfo(SOLRITRAMenuServerTypeEnum.ComboNavigate, methodsName));
			}

			// Always reported as false.
			dic.Add("DynamicLocalizationEnabled", false);

			return dic;
		}

		public bool GetAllowSecureEnrolledDevices()
		{
			try
			{
				var alias = SOLRITRAUtils.GetCurrentAliasWithoutPrincipal();

				// Without a current alias the result is false and no login is tried.
				if (string.IsNullOrWhiteSpace(alias))
					return false;

				using (var es = SOLRITRABroker.CreateServer<IRMSLoginServer>("SOLRITRALoginServer"))
				{
					// A service login for the alias runs before InitServer and the parameter read.
					es.LoginAsService(alias, "RMServices");
				}

				using (var gparams = this.CreateModule<IGParamsModule>("GParamsModule"))
				{
					InitServer();
					gparams.SetDbServices(DBS);
					// Only a stored value of 1 means allowed.
					return SOLRITRAConvert.ToInt32(gparams.CachedGParams.AllowSecureEnrolledDevices) == 1;
				}
			}
			catch (Exception ex)
			{
				// Any exception in the lookup is logged under the SAML target and reported as not
				// allowed.
				SOLRITRATracklog.Error(GARMEREL.Lib.Monitoring.Tracklog.LogOption.None, GARMEREL.Lib.TargetLog.Login.SAML.ClientNavigate, ex, null);
				return false;
			}
		}
	}
}
