/*
 * Typed DataSet holding job executions with their parameters and logs, all linked by ExecutionId.
 * Both constructors build the three tables and two parent-child relations through InitTables, and
 * the serialization constructor then reloads saved rows from a DiffGram string. Each nested table
 * overrides GetRowType and NewRowFromBuilder so that NewRow returns its own typed row class. Those
 * row properties read and write columns by name, giving null for DBNull on string reads and
 * storing DBNull for null on string writes.
 */
using System;
using System.Data;
using System.Runtime.Serialization;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// DataSet tipado das tarefas do servidor de jobs antigo (SOLRITRAJobServerOLD):
    /// GJSJobs (uma linha por execução), GJSParameters (parâmetros da execução) e GJSLogs (logs da execução).
    /// </summary>
    [Serializable]
    public class DsJobs : DataSet
    {
        #region Nomes das relações
        /// <summary>
        /// Relation names given to Relations.Add; pass one to GetChildRows on a job row to reach
        /// that job's parameter or log rows.
        /// </summary>
        public const string JobsParametersRelation = "Jobs_Parameters_Relation";
        public const string JobsLogsRelation = "Jobs_Logs_Relation";
        #endregion

        #region Construtores
        public DsJobs()
        {
            DataSetName = "DsJobs";
            InitTables();
        }

        /// <summary>
        /// Builds the schema in code, then loads only the data from the XmlDiffGram entry. A null
        /// or empty entry leaves all three tables empty, and a missing entry makes GetString throw
        /// SerializationException.
        /// </summary>
        protected DsJobs(SerializationInfo info, StreamingContext context)
        {
            // Recria as tabelas tipadas e carrega os dados gravados pelo DataSet base (formato XML).
            DataSetName = "DsJobs";
            // InitTables must run before ReadXml, because DiffGram reading fills tables that
            // already exist and does not infer a schema.
            InitTables();
            string diffGram = info.GetString("XmlDiffGram");
            if (!string.IsNullOrEmpty(diffGram))
                using (var reader = new System.IO.StringReader(diffGram))
                    ReadXml(reader, XmlReadMode.DiffGram);
        }
        #endregion

        #region Tabelas
        /// <summary>
        /// Set once by InitTables; these are the same instances held in Tables.
        /// </summary>
        public GJSJobsDataTable GJSJobs { get; private set; }

        public GJSParametersDataTable GJSParameters { get; private set; }

        public GJSLogsDataTable GJSLogs { get; private set; }

        /// <summary>
        /// Tables are added before the relations because Relations.Add needs both columns to be in
        /// this DataSet already. With default constraint creation, each relation also puts a unique
        /// constraint on GJSJobs.ExecutionId and a foreign key on the child column. While
        /// constraints are enforced, a parameter or log row whose non-null ExecutionId matches no
        /// job is rejected, and deleting a job cascades to its children.
        /// </summary>
        private void InitTables()
        {
            GJSJobs = new GJSJobsDataTable();
            GJSParameters = new GJSParametersDataTable();
            GJSLogs = new GJSLogsDataTable();
            Tables.Add(GJSJobs);
            Tables.Add(GJSParameters);
            Tables.Add(GJSLogs);
            Relations.Add(JobsParametersRelation, GJSJobs.ExecutionIdColumn, GJSParameters.ExecutionIdColumn);
            Relations.Add(JobsLogsRelation, GJSJobs.ExecutionIdColumn, GJSLogs.ExecutionIdColumn);
        }


        #endregion

        #region GJSJobs
        /// <summary>
        /// Job table with one row per execution; the typed accessors depend on the exact column
        /// names created here.
        /// </summary>
        [Serializable]
        public class GJSJobsDataTable : DataTable
        {
            public GJSJobsDataTable() : base("GJSJobs")
            {
                Columns.Add("ExecutionId", typeof(string));
                Columns.Add("ActionName", typeof(string));
                Columns.Add("UserName", typeof(string));
                Columns.Add("ProcessName", typeof(string));
                Columns.Add("ParamAssemblyName", typeof(string));
                Columns.Add("ParamClassName", typeof(string));
                Columns.Add("RequestedAt", typeof(DateTime));
                Columns.Add("StartedAt", typeof(DateTime));
                Columns.Add("FinishedAt", typeof(DateTime));
                Columns.Add("ScheduledTo", typeof(DateTime));
                Columns.Add("ErrorInfo", typeof(string));
                Columns.Add("Status", typeof(int));
                Columns.Add("StatusDesc", typeof(string));
                Columns.Add("Progress", typeof(int));
                // The primary key makes ExecutionId non-null and unique, so Rows.Add of a second
                // row with the same id throws ConstraintException; it also backs
                // FindByExecutionId.
                PrimaryKey = new[] { ExecutionIdColumn };
            }

            protected GJSJobsDataTable(SerializationInfo info, StreamingContext context) : base(info, context) { }

            public DataColumn ExecutionIdColumn { get { return Columns["ExecutionId"]; } }
            public DataColumn UserNameColumn { get { return Columns["UserName"]; } }
            public DataColumn StatusColumn { get { return Columns["Status"]; } }

            /// <summary>
            /// Returns a detached row, which joins the table only after AddGJSJobsRow; the cast
            /// holds because NewRowFromBuilder builds a GJSJobsRow.
            /// </summary>
            public GJSJobsRow NewGJSJobsRow() { return (GJSJobsRow)NewRow(); }

            public void AddGJSJobsRow(GJSJobsRow row) { Rows.Add(row); }

            /// <summary>
            /// Searches by primary key and returns null when no row has that id.
            /// </summary>
            public GJSJobsRow FindByExecutionId(string executionId) { return (GJSJobsRow)Rows.Find(executionId); }

            protected override Type GetRowType() { return typeof(GJSJobsRow); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new GJSJobsRow(builder); }
        }

        /// <summary>
        /// The DateTime and int properties cast directly, so reading one that was never assigned,
        /// such as FinishedAt, throws InvalidCastException instead of returning a default.
        /// </summary>
        public class GJSJobsRow : DataRow
        {
            internal GJSJobsRow(DataRowBuilder builder) : base(builder) { }

            public string ExecutionId { get { return (string)this["ExecutionId"]; } set { this["ExecutionId"] = value; } }
            public string ActionName { get { return this["ActionName"] as string; } set { this["ActionName"] = (object)value ?? DBNull.Value; } }
            public string UserName { get { return this["UserName"] as string; } set { this["UserName"] = (object)value ?? DBNull.Value; } }
            public string ProcessName { get { return this["ProcessName"] as string; } set { this["ProcessName"] = (object)value ?? DBNull.Value; } }
            public string ParamAssemblyName { get { return this["ParamAssemblyName"] as string; } set { this["ParamAssemblyName"] = (object)value ?? DBNull.Value; } }
            public string ParamClassName { get { return this["ParamClassName"] as string; } set { this["ParamClassName"] = (object)value ?? DBNull.Value; } }
            public DateTime RequestedAt { get { return (DateTime)this["RequestedAt"]; } set { this["RequestedAt"] = value; } }
            public DateTime StartedAt { get { return (DateTime)this["StartedAt"]; } set { this["StartedAt"] = value; } }
            public DateTime FinishedAt { get { return (DateTime)this["FinishedAt"]; } set { this["FinishedAt"] = value; } }
            public DateTime ScheduledTo { get { return (DateTime)this["ScheduledTo"]; } set { this["ScheduledTo"] = value; } }
            public string ErrorInfo { get { return this["ErrorInfo"] as string; } set { this["ErrorInfo"] = (object)value ?? DBNull.Value; } }
            public int Status { get { return (int)this["Status"]; } set { this["Status"] = value; } }
            public string StatusDesc { get { return this["StatusDesc"] as string; } set { this["StatusDesc"] = (object)value ?? DBNull.Value; } }
            public int Progress { get { return (int)this["Progress"]; } set { this["Progress"] = value; } }
        }
        #endregion

        #region GJSParameters
        /// <summary>
        /// Parameter table with no primary key, so one execution can have any number of rows and a
        /// repeated ParamName is not rejected.
        /// </summary>
        [Serializable]
        public class GJSParametersDataTable : DataTable
        {
            public GJSParametersDataTable() : base("GJSParameters")
            {
                Columns.Add("ExecutionId", typeof(string));
                Columns.Add("ParamName", typeof(string));
                Columns.Add("DisplayName", typeof(string));
                Columns.Add("Visible", typeof(char));
                Columns.Add("ParamType", typeof(string));
                Columns.Add("ParamValue", typeof(string));
            }

            protected GJSParametersDataTable(SerializationInfo info, StreamingContext context) : base(info, context) { }

            public DataColumn ExecutionIdColumn { get { return Columns["ExecutionId"]; } }

            /// <summary>
            /// Returns a detached typed row; this table has no typed add method, so callers add the
            /// row through Rows.Add.
            /// </summary>
            public GJSParametersRow NewGJSParametersRow() { return (GJSParametersRow)NewRow(); }

            protected override Type GetRowType() { return typeof(GJSParametersRow); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new GJSParametersRow(builder); }
        }

        public class GJSParametersRow : DataRow
        {
            internal GJSParametersRow(DataRowBuilder builder) : base(builder) { }

            public string ExecutionId { get { return (string)this["ExecutionId"]; } set { this["ExecutionId"] = value; } }
            /// <summary>
            /// ParamName, ParamType and the char Visible are read with direct casts and throw on
            /// DBNull, unlike DisplayName and ParamValue, which yield null.
            /// </summary>
            public string ParamName { get { return (string)this["ParamName"]; } set { this["ParamName"] = value; } }
            public string DisplayName { get { return this["DisplayName"] as string; } set { this["DisplayName"] = (object)value ?? DBNull.Value; } }
            public char Visible { get { return (char)this["Visible"]; } set { this["Visible"] = value; } }
            public string ParamType { get { return (string)this["ParamType"]; } set { this["ParamType"] = value; } }
            public string ParamValue { get { return this["ParamValue"] as string; } set { this["ParamValue"] = (object)value ?? DBNull.Value; } }
        }
        #endregion

        #region GJSLogs
        /// <summary>
        /// Log table, also without a primary key, so one execution can hold several log entries.
        /// </summary>
        [Serializable]
        public class GJSLogsDataTable : DataTable
        {
            public GJSLogsDataTable() : base("GJSLogs")
            {
                Columns.Add("ExecutionId", typeof(string));
                Columns.Add("LogName", typeof(string));
                Columns.Add("LogData", typeof(string));
            }

            protected GJSLogsDataTable(SerializationInfo info, StreamingContext context) : base(info, context) { }

            public DataColumn ExecutionIdColumn { get { return Columns["ExecutionId"]; } }

            public GJSLogsRow NewGJSLogsRow() { return (GJSLogsRow)NewRow(); }

            public void AddGJSLogsRow(GJSLogsRow row) { Rows.Add(row); }

            protected override Type GetRowType() { return typeof(GJSLogsRow); }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) { return new GJSLogsRow(builder); }
        }

        /// <summary>
        /// Only LogName and LogData are exposed here; ExecutionId, which links the row to its job,
        /// has to be set through the indexer, as in row["ExecutionId"] = id.
        /// </summary>
        public class GJSLogsRow : DataRow
        {
            internal GJSLogsRow(DataRowBuilder builder) : base(builder) { }

            public string LogName { get { return (string)this["LogName"]; } set { this["LogName"] = value; } }
            public string LogData { get { return this["LogData"] as string; } set { this["LogData"] = (object)value ?? DBNull.Value; } }
        }
        #endregion
    }
}
