/*
 * Serves the chart alert feature: it schedules one background alert executor per database alias
 * and gives clients data access to alert definitions, their notification types and recipients.
 * NotifyRegister and Start hand GetExecutor to the shared notify singleton, which calls it back
 * per alias; Stop, ForceStop, NotifyUnregister and Check address those executors through the same
 * singleton by alias and ServerClassName. The data methods each call InitServer before touching
 * DBS, read or write the GALERTAGRAFICO and GTIPOALERTAGRAFICO tables, and pass query parameters
 * positionally in the order their placeholders appear.
 */
using System;
using System.Collections.Generic;
using System.Data;

using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Grafico;

namespace GARMEREL.Lib.Server {
    /// <summary>
    /// Classe responsável por gerenciar o chart alert.
    /// </summary>
    [SingletonAttribute]
    [SOLRITRAServerInfo("", "")]
    public class SOLRITRAChartAlertServer : SOLRITRAServer, IRMSServerNotifyRegister, IRMSChartAlertServer, IRMSHotReload {
        /// <summary>
        /// Loads the alias list first, so that StartAllAlias can then ask GetExecutor for an
        /// executor for each alias under this server's class name.
        /// </summary>
        public void NotifyRegister() {
            SOLRITRANotifyServerOthersSingleton.Instance().LoadAlias();
            SOLRITRANotifyServerOthersSingleton.Instance().StartAllAlias(ServerClassName, GetExecutor);
        }

        /// <summary>
        /// Callback for the notify singleton: it looks up the alias and builds an executor from the
        /// first match only. It returns null when the lookup gives null or an empty array, and also
        /// when CreateChartAlertExecutor declines or fails.
        /// </summary>
        private SOLRITRAExecutorBase GetExecutor(string aliasName) {
            DbAliasHelper dbAliasHelper = new DbAliasHelper();
            DbAlias[] dbAliases = dbAliasHelper.GetDbAlias(aliasName);
            if (dbAliases != null && dbAliases.Length != 0) {
                return this.CreateChartAlertExecutor(dbAliases[0]);
            }
            return null;
        }

        /// <summary>
        /// Returns an executor that is already started, or null when chart alerts are off for the
        /// alias. The polling interval is taken from the alias and handed to the executor as is.
        /// </summary>
        private SOLRITRAChartAlertExecutor CreateChartAlertExecutor(DbAlias alias) {
            if (alias.ChartAlertEnabled) {
                string aliasName = alias.Alias;
                int chartAlertInterval = alias.ChartAlertPollingInterval;
                System.Diagnostics.Trace.WriteLine("Criando ChartAlert: alias=" + aliasName);
                try {
                    SOLRITRAChartAlertExecutor chartAlertEx = new SOLRITRAChartAlertExecutor(aliasName, chartAlertInterval);
                    chartAlertEx.Start();

                    return chartAlertEx;
                } catch (Exception ex) {
                    System.Diagnostics.Trace.WriteLine(string.Format("Erro ao criar ChartAlert para o alias {0}: {1}", aliasName, ex.Message));
                }
            }
            return null;
        }

        public void NotifyUnregister() {
            SOLRITRANotifyServerOthersSingleton.Instance().StopAllAlias(ServerClassName);
        }

        public void Start(StartParams parms) {
            SOLRITRANotifyServerOthersSingleton.Instance().StartByAlias(ServerClassName, parms.AliasName, GetExecutor);
        }

        public void Stop(StopParams parms) {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        /// <summary>
        /// ForceStop does the same StopByAlias call as Stop; nothing here stops more forcefully.
        /// </summary>
        public void ForceStop(ForceStopParams parms) {
            SOLRITRANotifyServerOthersSingleton.Instance().StopByAlias(parms.AliasName, ServerClassName);
        }

        public CheckResult Check(CheckParams parms) {
            return SOLRITRANotifyServerOthersSingleton.Instance().CheckByAlias(parms.AliasName, ServerClassName);
        }

        public DataTable GetChartAlerts() {
            // Returns alert rows (A.* only) whose chart belongs to a category granted to at least
            // one profile held by some user; the two extra tables only filter and add no columns.
            string expr = @"SELECT A.* FROM GALERTAGRAFICO A (NOLOCK), GGRAFICO G (NOLOCK), GCATEGORIAGRAFICO C (NOLOCK) 
                            WHERE G.IDCATEGORIA = C.ID
                            AND G.IDCATEGORIA IN (SELECT DISTINCT IDCATEGORIA 
                                               FROM GCATGRAFICOPERFIL (NOLOCK), GUSRPERFIL (NOLOCK) 
                                              WHERE GCATGRAFICOPERFIL.CODSISTEMAPERFIL = GUSRPERFIL.CODSISTEMA 
                                                AND GCATGRAFICOPERFIL.CODPERFIL = GUSRPERFIL.CODPERFIL)        
                            AND A.CODGRAFICO = G.ID
                            AND A.CODCOLIGADA = G.CODCOLIGADA";
            InitServer();
            DataTable dtChartAlert = DBS.QuerySelect("GALERTAGRAFICO", expr);
            return dtChartAlert;
        }

        public DataTable GetTypeAlerts(int codColigada, int codGrafico, string codUsuario, double start, double end) {
            string expr = "SELECT GTG.*, ORDEM FROM GTIPOALERTAGRAFICO GTG (NOLOCK), GTIPOALERTA GT (NOLOCK) WHERE CODTIPOALERTA = TIPOALERTA AND CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO\r\n                                 AND VALORINI = :VALORINI AND VALORFIM = :VALORFIM AND CODUSUARIO = :CODUSUARIO ORDER BY ORDEM";
            InitServer();
            // Both bounds become text with any comma turned into a dot, so a value printed as 1,5
            // under a comma-decimal culture is sent as 1.5. The argument order follows the
            // placeholders: company, chart, start, end, user.
            DataTable dtTypeAlerts =  DBS.QuerySelect("GTIPOALERTAGRAFICO", expr, codColigada, codGrafico, start.ToString().Replace(',','.'), end.ToString().Replace(',', '.'), codUsuario);
            return dtTypeAlerts;
        }

        public DataTable GetProvider(string tipoAlerta)
        {
            string expr = "SELECT * FROM GTIPOALERTA (NOLOCK) WHERE CODTIPOALERTA = :CODTIPOALERTA";
            InitServer();
            DataTable dtProvider = DBS.QuerySelect("GTIPOALERTA", expr, tipoAlerta);
            return dtProvider;
        }

    /// <summary>
    /// Salvar DataAlert na tabela GALERTAGRAFICO
    /// </summary>
    /// <param name="start">valorini</param>
    /// <param name="end">valorfim</param>
        public void SetAlertDate(int codColigada, int codGrafico, double start, double end, string codUsuario) {

            // codUsuario fills RECMODIFIEDBY first and CODUSUARIO second, which is why it is
            // passed twice below. Only the alert whose start and end match the bounds exactly is
            // stamped.
            string expr = @"UPDATE GALERTAGRAFICO SET DATAALERTA = $DATE, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE
                           WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO = :CODUSUARIO
                                 AND VALORINI = :VALORINI AND VALORFIM = :VALORFIM";
            InitServer();
            DBS.QueryExec(expr, codUsuario, codColigada, codGrafico, codUsuario, start.ToString().Replace(',','.'), end.ToString().Replace(',', '.'));
        }

        /// <summary>
        /// Mirror of SetAlertDate that clears DATAALERTA for the same exact-range match while still
        /// updating the audit columns.
        /// </summary>
        public void SetOnEnterNull(int codColigada, int codGrafico, double start, double end, string codUsuario)
        {
            string expr = @"UPDATE GALERTAGRAFICO SET DATAALERTA = NULL, RECMODIFIEDBY = :RECMODIFIEDBY, RECMODIFIEDON = $DATE
                           WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO = :CODUSUARIO
                                 AND VALORINI = :VALORINI AND VALORFIM = :VALORFIM";
            InitServer();
            DBS.QueryExec(expr, codUsuario, codColigada, codGrafico, codUsuario, start.ToString().Replace(',', '.'), end.ToString().Replace(',', '.'));
        }

        public DataTable GetUsersMailToSendAlert(string codUsuario, int codColigada, int codGrafico)
        {
            InitServer();
            DataTable dtUsuarios = null;
            // The special user "$mestre$" stands for everyone: its branch returns each distinct
            // user whose profile grants the chart's category, matched by chart ID and company.
            if (codUsuario == "$mestre$")
            {
                string expr = @"SELECT DISTINCT U.EMAIL, U.CODUSUARIO, U.NOME
                            FROM GGRAFICO G (NOLOCK), GCATGRAFICOPERFIL C (NOLOCK), GUSRPERFIL UP (NOLOCK), GUSUARIO U (NOLOCK)
                            WHERE G.IDCATEGORIA = C.IDCATEGORIA
                            AND G.ID = :ID
                            AND G.CODCOLIGADA = :CODCOLIGADA
                            AND C.CODPERFIL = UP.CODPERFIL
                            AND C.CODSISTEMAPERFIL = UP.CODSISTEMA
                            AND UP.CODUSUARIO = U.CODUSUARIO";

                dtUsuarios = DBS.QuerySelect("GUSUARIO", expr, codGrafico, codColigada);
            }
            else
            {
                // For any other user, a one-row table with the same three columns as the query
                // branch is built by hand, so callers can read both results the same way.
                dtUsuarios = new DataTable("GUSUARIO");
                dtUsuarios.Columns.Add("EMAIL");
                dtUsuarios.Columns.Add("CODUSUARIO");
                dtUsuarios.Columns.Add("NOME");
                string nome, email;
                // The mail server is disposed when the using block ends; its out values fill the
                // email and name of the single row.
                using (var mailServer = SOLRITRABroker.CreateServer<IRMSMailServer>("SOLRITRAMailServer")) {
                    mailServer.GetUserMail(codUsuario, out nome, out email);

                    DataRow newRow = dtUsuarios.NewRow();
                    newRow["EMAIL"] = email;
                    newRow["NOME"] = nome;
                    newRow["CODUSUARIO"] = codUsuario;
                    dtUsuarios.Rows.Add(newRow);
                }
            }

            return dtUsuarios;
        }

        public DataTable GetChartAlertTypes()
        {
            InitServer();
            // Reads every notification type, then makes sure an SMS type exists before the
            // provider details are added.
            DataTable dtTypeAlerts = DBS.QuerySelect("GTIPOALERTA", @"SELECT  CODTIPOALERTA, DESCRICAO, ASSEMBLY, CLASSE, ORDEM, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON 
            FROM    GTIPOALERTA (NOLOCK)");
            CreateSMSProvider(dtTypeAlerts);
            // Two columns that are not in the query are added and filled per row from each
            // provider's own description of its parameters.
            dtTypeAlerts.Columns.Add("ASSEMBLYPARAMS");
            dtTypeAlerts.Columns.Add("CLASSEPARAMS");
            foreach (DataRow dr in dtTypeAlerts.Rows) {
                try {
                    // Each row names a provider class and assembly; an instance is made only to
                    // ask for its parameter info and is disposed right after when it implements
                    // IDisposable.
                    Type type = SOLRITRABroker.CreateClientType(dr["CLASSE"].ToString(), dr["ASSEMBLY"].ToString());
                    IRMSChartAlertProvider algProvider = Activator.CreateInstance(type) as IRMSChartAlertProvider;
                    string assemblyParams, classeParams;
                    algProvider.GetProviderParamsInfo(out assemblyParams, out classeParams);
                    // An empty or null answer is stored as DBNull rather than as an empty string.
                    if (string.IsNullOrEmpty(assemblyParams)) dr["ASSEMBLYPARAMS"] = DBNull.Value; else dr["ASSEMBLYPARAMS"] = assemblyParams;
                    if (string.IsNullOrEmpty(classeParams)) dr["CLASSEPARAMS"] = DBNull.Value; else dr["CLASSEPARAMS"] = classeParams;
                    if (algProvider is IDisposable) ((IDisposable)algProvider).Dispose();
                } catch {
                }

            }
            return dtTypeAlerts;
        }

        /// <summary>
        /// Returns a DataSet holding two tables: the user's alerts on the gauge, then their
        /// notification type rows, both filtered by gauge, company and user.
        /// </summary>
        public DataSet GetChartAlertTypesByGauge(int codColigada, int codGauge, string codUsuario) {
            InitServer();
            DataTable dt = DBS.QuerySelect("GALERTAGRAFICO", @"SELECT * FROM GALERTAGRAFICO (NOLOCK)  WHERE
                                                                CODGRAFICO = :CODGRAFICO AND CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO", codGauge, codColigada, codUsuario);
            DataTable dtValue = DBS.QuerySelect("GTIPOALERTAGRAFICO", @"SELECT * FROM GTIPOALERTAGRAFICO (NOLOCK) WHERE
                                                                CODGRAFICO = :CODGRAFICO AND CODCOLIGADA = :CODCOLIGADA AND CODUSUARIO = :CODUSUARIO", codGauge, codColigada, codUsuario);
            DataSet ds = new DataSet();
            ds.Tables.AddRange(new DataTable[] { dt, dtValue });
            return ds;
        }

        /// <summary>
        /// True when at least one alert on the same exact start and end range belongs to a user
        /// other than "$mestre$".
        /// </summary>
        public bool HasAlertForOtherUsers(int codGrafico, int codColigada, double start, double end) {
            InitServer();
            return DBS.QueryFind(@"SELECT 1 FROM GALERTAGRAFICO (NOLOCK) WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO <> '$mestre$' 
                          AND VALORINI = :VALORINI AND VALORFIM  = :VALORFIM", codColigada, codGrafico, start, end);
        }

        /// <summary>
        /// Overload that saves without removing any other user's alerts.
        /// </summary>
        public void SaveAlerts(DataSet dsChartAlert, string codUsuario, int codGrafico, int codColigada) {
            this.SaveAlerts(dsChartAlert, codUsuario, codGrafico, codColigada, null);
        }

        /// <summary>
        /// Replaces all of one user's alerts on a chart with the rows in dsChartAlert inside one
        /// transaction. When the DataSet is null nothing happens and no transaction is opened. Any
        /// failure rolls back every delete and insert and rethrows the same exception.
        /// </summary>
        public void SaveAlerts(DataSet dsChartAlert, string codUsuario, int codGrafico, int codColigada, List<double[]> rangesToDelete) {
            try {
                if (dsChartAlert != null) {
                    InitServer();
                    DBS.BeginTransaction();
                    if(rangesToDelete != null) {
                        //Excluindo os alertas de outros usuários no(s) range(s) alterado(s).
                        foreach(double[] range in rangesToDelete) {
                            DBS.QueryExec(@"DELETE FROM GTIPOALERTAGRAFICO WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO <> :CODUSUARIO 
                          AND VALORINI = :VALORINI AND VALORFIM  = :VALORFIM", codColigada, codGrafico, codUsuario, range[0], range[1]);
                            DBS.QueryExec(@"DELETE FROM GALERTAGRAFICO WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO <> :CODUSUARIO 
                          AND VALORINI = :VALORINI AND VALORFIM  = :VALORFIM", codColigada, codGrafico, codUsuario, range[0], range[1]);
                        }
                    }
                    //Excluindo os alertas que vão ser regravados conforme a lista recebida
                    DBS.QueryExec($"DELETE FROM GTIPOALERTAGRAFICO WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO = :CODUSUARIO", codColigada, codGrafico, codUsuario);
                    DBS.QueryExec($"DELETE FROM GALERTAGRAFICO WHERE CODCOLIGADA = :CODCOLIGADA AND CODGRAFICO = :CODGRAFICO AND CODUSUARIO = :CODUSUARIO", codColigada, codGrafico, codUsuario);

                    // The inserted rows take CODUSUARIO from the DataSet, while codUsuario is used
                    // only for the audit columns.
                    foreach (DataRow dr in dsChartAlert.Tables["GALERTAGRAFICO"].Rows) {
                        DBS.QueryExec(@"INSERT INTO GALERTAGRAFICO(CODCOLIGADA, CODGRAFICO, CODUSUARIO, TITULO, DESCRICAO, VALORINI, VALORFIM, DATAALERTA, PERIODICIDADE, CODUSUARIOCRIADOR, 
                                           RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) 
                    VALUES(:1, :2, :3, :4, :5, :6, :7, :8, :9, :10, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                    dr["CODCOLIGADA"], dr["CODGRAFICO"], dr["CODUSUARIO"], dr["TITULO"], dr["DESCRICAO"], dr["VALORINI"], dr["VALORFIM"], dr["DATAALERTA"], dr["PERIODICIDADE"], dr["CODUSUARIOCRIADOR"], codUsuario, codUsuario);
                    }

                    foreach (DataRow dr in dsChartAlert.Tables["GTIPOALERTAGRAFICO"].Rows) {
                        DBS.QueryExec(@"INSERT INTO GTIPOALERTAGRAFICO(CODCOLIGADA, CODGRAFICO, CODUSUARIO, VALORINI, VALORFIM, TIPOALERTA, PARAMS, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON)
                    VALUES(:1, :2, :3, :4, :5, :6, :7, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
                    dr["CODCOLIGADA"], dr["CODGRAFICO"], dr["CODUSUARIO"], dr["VALORINI"], dr["VALORFIM"], dr["TIPOALERTA"], dr["PARAMS"], codUsuario, codUsuario);
                    }

                    DBS.Commit();
                }
            } catch {
                DBS.Rollback();
                throw;
            }
        }

        /// <summary>
        /// When the type list has no SMS row, one is added to the table and written to the database
        /// through QueryUpdate. The row therefore also appears in the table that GetChartAlertTypes
        /// returns, and later calls find it already in place.
        /// </summary>
        private void CreateSMSProvider(DataTable dt) {
            if (dt.Select("CODTIPOALERTA = 'SMS'").Length == 0) {
                DataRow dr = dt.NewRow();
                dr["CODTIPOALERTA"] = dr["DESCRICAO"] = "SMS";
                dr["ASSEMBLY"] = "RM.Glb.ChartAlertProvider.dll";
                dr["CLASSE"] = "RM.Glb.ChartAlertProvider.GlbSMSChartAlertProvider";
                dr["ORDEM"] = 4;
                dr["RECCREATEDBY"] = dr["RECMODIFIEDBY"] = "SYSTEM";
                dr["RECCREATEDON"] = dr["RECMODIFIEDON"] = DBS.ServerNow();
                dt.Rows.Add(dr);
                DBS.QueryUpdate(dt);
            }
        }

    }
}
