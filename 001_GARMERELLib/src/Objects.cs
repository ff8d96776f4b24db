/*
 * Defines the serializable argument and parameter objects passed to view, record and lookup reads
 * and to document export. The two lookup argument classes can be built from their base read
 * arguments, copying every property across. SOLRITRAParamsDocumentExport owns one export source.
 * Assigning that source through DataSource points the source's Params back at the owning
 * parameters. The data sources then read Params.Context when GetTable builds the rows to export,
 * so a source must be attached before GetTable is called.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel;

namespace GARMEREL.Lib
{
    #region Definições

    /// <summary>
    /// Describes an object by its id, locale, assembly name and full type name.
    /// </summary>
    [Serializable()]
    public class SOLRITRAObjectInfo
    {
        [DataMember]
        // Nome do objeto
        public string ObjectId { get; set; }
        [DataMember]
        public string Locale { get; set; }
        [DataMember]
        public string AssemblyName { get; set; }
        [DataMember]
        public string FullTypeName { get; set; }
    }

    /// <summary>
    /// Arguments for reading a view: the caller context, owner data, a filter, the record window
    /// named by StartRecord and MaxRecords, an optional query, and whether the filter is subject to
    /// security checks.
    /// </summary>
    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class ReadViewEventArgs
    {
        [DataMember]
        public SOLRITRAContext Context { get; set; }

        [DataMember]
        public object OwnerData { get; set; }

        [DataMember]
        public Object[] Filter { get; set; }

        [DataMember]
        public int StartRecord { get; set; }

        [DataMember]
        public int MaxRecords { get; set; }

        [DataMember]
        public SOLRITRAApiQuery Query { get; set; }

        [DataMember]
        public bool CheckFilterSecurity { get; set; }
    }

    /// <summary>
    /// Arguments for reading a single record identified by the values in PrimaryKey.
    /// </summary>
    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class ReadRecordEventArgs
    {
        [DataMember]
        public SOLRITRAContext Context { get; set; }

        [DataMember]
        public object OwnerData { get; set; }

        [DataMember]
        public object[] PrimaryKey { get; set; }

        [DataMember]
        public SOLRITRAApiQuery Query { get; set; }

        /// <summary>
        /// Indica que a leitura do registro foi solicitada pelo save
        /// </summary>
        [DataMember]
        [DefaultValue(false)]
        public bool RequestedBySaveRecord { get; set; }
    }

    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class ReadLookupViewEventArgs : ReadViewEventArgs
    {
        public ReadLookupViewEventArgs()
        {
        }

        /// <summary>
        /// Copies each property of args, so args must not be null. Filter and OwnerData are
        /// references, so the new object shares the same filter array with args rather than a
        /// clone.
        /// </summary>
        public ReadLookupViewEventArgs(ReadViewEventArgs args)
        {
            this.Context = args.Context;
            this.OwnerData = args.OwnerData;
            this.Filter = args.Filter;
            this.Query = args.Query;
            this.MaxRecords = args.MaxRecords;
            this.StartRecord = args.StartRecord;
            this.CheckFilterSecurity = args.CheckFilterSecurity;
        }
    }

    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class ReadOneLookupEventArgs : ReadRecordEventArgs
    {
        public ReadOneLookupEventArgs()
        {
        }

        /// <summary>
        /// Copies each property of args, including RequestedBySaveRecord. The PrimaryKey array is
        /// shared with args, not cloned.
        /// </summary>
        public ReadOneLookupEventArgs(ReadRecordEventArgs args)
        {
            this.Context = args.Context;
            this.OwnerData = args.OwnerData;
            this.PrimaryKey = args.PrimaryKey;
            this.Query = args.Query;
            this.RequestedBySaveRecord = args.RequestedBySaveRecord;
        }
    }

    /// <summary>
    /// Carries the caption and name of an executed action.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MDIActionExecutionInfo
    {
        /// <summary>
        /// Recupera o texto da ação
        /// </summary>
        [DataMember]
        public string ActionCaption { get; set; }

        /// <summary>
        /// Recupera o nome da ação
        /// </summary>
        [DataMember]
        public string ActionName { get; set; }

    }
    #endregion

    /// <summary>
    /// Export request: the source that supplies the data, the caller context, target file name and
    /// type, credentials, whether to replace an existing target, the SP and ECMEmpresa settings,
    /// and the export destination.
    /// </summary>
    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRAParamsDocumentExport : SOLRITRAParamsProc
    {
        SOLRITRADocumentExportSource _dataSource;

        [DataMember]
        public SOLRITRADocumentExportSource DataSource
        {
            get { return _dataSource; }
            // Setting a source also stores this object in its Params, so the source can reach
            // Context when it builds its table. Assigning null only clears the field; a source set
            // earlier keeps pointing here.
            set
            {
                _dataSource = value;
                if (_dataSource != null)
                    _dataSource.Params = this;
            }
        }

        [DataMember]
        public SOLRITRAContext Context { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public ExportFileType FileType { get; set; }

        [DataMember]
        public string User { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public bool Replace { get; set; }


        [DataMember]
        public string SPServer { get; set; }
        [DataMember]
        public string SPPort { get; set; }
        [DataMember]
        public string SPSite { get; set; }
        [DataMember]
        public string SPUser { get; set; }
        [DataMember]
        public string SPPassword { get; set; }
        [DataMember]
        public bool SPUseDefaultCredentials { get; set; }
        [DataMember]
        public string SPUrl { get; set; }
        [DataMember]
        public string ECMEmpresa { get; set; }

        [DataMember]
        public ExportDestination ExportDestination { get; set; }
    }

    /// <summary>
    /// Base of every export source. IsReference makes the data contract serializer keep object
    /// identity, which the cycle formed by DataSource and this Params back reference needs.
    /// </summary>
    [DataContract(Namespace = "http://www.valrelin.com/", IsReference = true)]
    [Serializable]
    public abstract class SOLRITRADocumentExportSource
    {
        /// <summary>
        /// Retorna uma referência para a classe de parametros.
        /// </summary>
        [DataMember]
        protected internal SOLRITRAParamsDocumentExport Params { get; set; }
    }

    /// <summary>
    /// Chart export source: the chart's key values and the bytes to write.
    /// </summary>
    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRADocumentExportChartSource : SOLRITRADocumentExportSource
    {
        [DataMember]
        public object[] CharPrimaryKey { get; set; }

        [DataMember]
        public byte[] StreamToWrite { get; set; }
    }

    /// <summary>
    /// Sources that produce tabular data through GetTable, plus a grid layout held as raw bytes.
    /// </summary>
    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public abstract class SOLRITRADocumentExportDataSource : SOLRITRADocumentExportSource
    {
        public abstract DataTable GetTable();

        [DataMember]
        public byte[] GridLayout { get; set; }
    }

    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRADocumentExportViewSource : SOLRITRADocumentExportDataSource
    {
        [DataMember]
        public string TargetServerName { get; set; }

        [DataMember]
        public string Filter { get; set; }

        [DataMember]
        public object[] Parameters { get; set; }

        /// <summary>
        /// Creates the server named by TargetServerName through the broker and reads the view
        /// filtered by Filter and Parameters under Params.Context. It returns only the first table
        /// of the result. Params must already be set, which happens when this source is assigned to
        /// a params object's DataSource.
        /// </summary>
        public override DataTable GetTable()
        {
            IRMSDataServer brkClient = (IRMSDataServer)SOLRITRABroker.CreateLocalObject(this.TargetServerName);
            DataSet ds = brkClient.ReadView(Params.Context, SOLRITRAFilter.CreateFilter(Filter, this.Parameters), null);
            return ds.Tables[0];
        }
    }

    [Serializable(), DataContract(Namespace = "http://www.valrelin.com/")]
    public class SOLRITRADocumentExportConsSQLSource : SOLRITRADocumentExportDataSource
    {
        [DataMember]
        public short CodColigadaCons { get; set; }

        [DataMember]
        public string CodAplicCons { get; set; }

        [DataMember]
        public string CodConsSql { get; set; }

        [DataMember]
        public object[] Parameters { get; set; }

        /// <summary>
        /// Runs the query identified by CodColigadaCons, CodAplicCons and CodConsSql on the
        /// broker's SOLRITRAConsSQLExecServer object, passing the user code from Params.Context and
        /// the positional Parameters. Like the view source, it needs Params set first.
        /// </summary>
        public override DataTable GetTable()
        {
            IRMSConsSQLExecServer targetServer = (IRMSConsSQLExecServer)SOLRITRABroker.CreateLocalObject("SOLRITRAConsSQLExecServer");
            return targetServer.ExecSQL(CodColigadaCons, CodAplicCons, CodConsSql, Params.Context.CodUsuario, Parameters);
        }
    }
}
