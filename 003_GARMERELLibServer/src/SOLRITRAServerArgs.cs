/*
 * Defines the argument objects handed to server event handlers, one class per stage: execution,
 * reading views, records and lookups, default values, row validation and saving, update, parameter
 * loading, password change, and the REST API hooks. Most are holders whose constructor stores
 * references and whose getters return them read-only. Three members are writable:
 * ReturnArgs.Return, DoExecuteArgs.OwnerCustom and DoGetAllSqlBuilderArgs.Sql. A handler uses them
 * to pass a value back to the code that raised the event. The DataSet, DataTable, DataRow and
 * Hashtable references are stored without copying, so a handler's changes to them reach the
 * caller's own objects.
 */
using System;
using System.Xml.Serialization;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;
using System.Security.Principal;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;

using GARMEREL.Lib;
using GARMEREL.Lib.Api;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.LoginAsService.IService;
using GARMEREL.Lib.Utils;
using Microsoft.IdentityModel.Tokens;

namespace GARMEREL.Lib.Server
{
  /// <summary>
  /// Serializable list of summary items. ToDataSet builds a new DataSet named "result" holding one
  /// "Summary" table, with one row per item in list order. An empty list gives the table with its
  /// four columns and no rows.
  /// </summary>
  [Serializable]
  internal class SummaryList : List<SummaryItem>
  {
    public DataSet ToDataSet ()
    {
      DataSet result = new DataSet("result");

      DataTable table = new DataTable("Summary");
      table.Columns.Add("PropertyName", typeof(String));
      table.Columns.Add("PropertyDescription", typeof(String));
      table.Columns.Add("PropertyId", typeof(String));
      table.Columns.Add("PropertyValueFound", typeof(Boolean));

      result.Tables.Add(table);

      // Values are passed by position, so this array must follow the column order declared above.
      // If either order changes, values land in the wrong columns or fail conversion into the
      // Boolean column.
      foreach (SummaryItem item in this)
        table.Rows.Add(new object[] { item.PropertyName, item.PropertyDescription, item.PropertyId, item.PropertyValueFound });

      return result;
    }
  }

  /// <summary>
  /// Plain data holder for one summary row. PropertyValueFound starts false and the string
  /// properties start null until set.
  /// </summary>
  [Serializable]
  internal class SummaryItem
  {
    public String PropertyName
    {
      get;set;
    }

    public String PropertyDescription
    {
      get;set;
    }

    public String PropertyId
    {
      get;set;
    }

    public Boolean PropertyValueFound
    {
      get;set;
    }
  }

  /// <summary>
  /// Carries a single writable result slot. Return starts null, and a handler assigns it to hand a
  /// value back to the code that raised the event.
  /// </summary>
  public class ReturnArgs : EventArgs
  {
    private Object _Return;

    public Object Return
    {
      get
      {
        return _Return;
      }

      set
      {
        _Return = value;
      }
    }
  }

  /// <summary>
  /// Execution arguments. Parms and ServerLog are fixed by the constructor and exposed read-only.
  /// Return is inherited, and OwnerCustom stays writable.
  /// </summary>
  public class DoExecuteArgs : ReturnArgs
  {
    private SOLRITRAParamsProc _Parms;
    private IRMSServerLog _ServerLog;

    // Propriedade de uso do parceiro, copia o conteúdo da thread para chamadas dos objetos.
    private Object _ownerCustom;

    public SOLRITRAParamsProc Parms
    {
      get
      {
        return _Parms;
      }
    }

    public IRMSServerLog ServerLog
    {
      get
      {
        return _ServerLog;
      }
    }

    public object OwnerCustom
    {
      get
      {
        return _ownerCustom;
      }

      set
      {
        _ownerCustom = value;
      }
    }

    /// <summary>
    /// Neither argument is checked. A null parms or serverLog is stored as is and only fails when a
    /// handler dereferences it.
    /// </summary>
    public DoExecuteArgs (SOLRITRAParamsProc parms, IRMSServerLog serverLog)
    {
      _ServerLog = serverLog;
      _Parms = parms;
    }

  }

  /// <summary>
  /// Base for arguments that carry a DataSet. The getter returns the same instance the constructor
  /// received, so a handler that fills or edits it changes the caller's data set.
  /// </summary>
  public class DataSetArgs : ContextArgs
  {
    private DataSet _dataSet;

    public DataSet dataSet
    {
      get
      {
        return _dataSet;
      }
    }

    public DataSetArgs(DataSet dataSet)
    {
      _dataSet = dataSet;
    }
  }

  /// <summary>
  /// Adds an opaque ownerData object next to the data set. It is stored and returned untouched, and
  /// its meaning is left to the caller and the handler.
  /// </summary>
  public class OwnerDataArgs : DataSetArgs
  {
    private Object _ownerData;

    public Object ownerData
    {
      get
      {
        return _ownerData;
      }
    }

    public OwnerDataArgs (DataSet dataSet, Object ownerData) : base(dataSet)
    {
      _ownerData = ownerData;
    }
  }

  /// <summary>
  /// View-read arguments: a filter array plus paging values.
  /// </summary>
  public class DoReadViewArgs : OwnerDataArgs
  {
    private Object[] _filter;

    public Object[] filter
    {
      get
      {
        return _filter;
      }
    }

    public int StartRecord
    {
      get
      {
        return _startRecord;
      }
    }

    public int MaxRecords
    {
      get
      {
        return _maxRecords;
      }
    }

    /// <summary>
    /// Both paging fields start at 0 and the three-argument constructor keeps them at 0. No range
    /// checks are made here, so negative values from the five-argument constructor pass through
    /// unchanged.
    /// </summary>
    private int _startRecord = 0;
    private int _maxRecords = 0;

    public DoReadViewArgs(DataSet dataSet, Object[] filter, Object ownerData) : base(dataSet, ownerData)
    {
      _filter = filter;
      _startRecord = 0;
      _maxRecords = 0;
    }

    /// <summary>
    /// Example: new DoReadViewArgs(ds, filter, 100, 50, owner) yields StartRecord 100 and
    /// MaxRecords 50, with ds and owner reachable through the base properties.
    /// </summary>
    public DoReadViewArgs(DataSet dataSet, Object[] filter, int startRecord, int maxRecords, Object ownerData) : base(dataSet, ownerData)
    {
      _filter = filter;
      _startRecord = startRecord;
      _maxRecords = maxRecords;
    }

  }

  public class DoGetDataSetPropsArgs : DataSetArgs
  {
    public DoGetDataSetPropsArgs(DataSet dataSet) : base(dataSet)
    {
    }
  }

  /// <summary>
  /// Wraps the row being saved. The handler receives the live DataRow, so changes to its values are
  /// visible to the caller.
  /// </summary>
  public class SavingRowArgs : ContextArgs
  {
    private DataRow _row;

    public DataRow row
    {
      get
      {
        return _row;
      }
    }

    public SavingRowArgs (DataRow row)
    {
      _row = row;
    }
  }

  /// <summary>
  /// Holds a lookup options Hashtable and an owner object. It derives from ContextArgs directly
  /// rather than OwnerDataArgs, since it carries no DataSet. Entries a handler adds to or removes
  /// from options show in the caller's table.
  /// </summary>
  public class DoGetLookupOptionsArgs : ContextArgs
  {
    private Hashtable _options;
    private object _ownerData;

    public Hashtable options
    {
      get
      {
        return _options;
      }
    }

    public object ownerData
    {
      get
      {
        return _ownerData;
      }
    }

    public DoGetLookupOptionsArgs(Hashtable options, object ownerData)
    {
      _options = options;
      _ownerData = ownerData;
    }
  }

  public class AfterUpdateArgs : OwnerDataArgs
  {
    public AfterUpdateArgs (DataSet dataSet, Object ownerData) : base(dataSet, ownerData)
    {
    }

  }

  /// <summary>
  /// Derives from EventArgs and carries the database services alongside a parameter manager object.
  /// DBS has a private setter, so the value given to the constructor cannot be replaced afterwards.
  /// </summary>
  public class AfterWizardParamsArgs : EventArgs
  {
    Object _ParamsManager = null;

    public AfterWizardParamsArgs (IDbServices dbs, Object paramsManager)
    {
      DBS = dbs;
      _ParamsManager = paramsManager;
    }
    public Object ParamsManager
    {
      get
      {
        return _ParamsManager;
      }
    }

    public IDbServices DBS
    {
      get;
      private set;
    }
  }

  /// <summary>
  /// Wraps the row under validation. This class and the two row-validation classes after it have
  /// the same shape. The distinct types are what let a handler tell the validation stage apart.
  /// </summary>
  public class ValidateRowArgs : ContextArgs
  {
    private DataRow _row;

    public DataRow row
    {
      get
      {
        return _row;
      }
    }

    public ValidateRowArgs (DataRow row)
    {
      _row = row;
    }
  }

  /// <summary>
  /// Same shape as ValidateRowArgs. Only the type sets it apart, for the row passed to the
  /// deleted-row check.
  /// </summary>
  public class ValidateRowDeletedArgs : ContextArgs
  {
    private DataRow _row;

    public DataRow row
    {
      get
      {
        return _row;
      }
    }

    public ValidateRowDeletedArgs (DataRow row)
    {
      _row = row;
    }
  }

  /// <summary>
  /// Same shape as ValidateRowArgs. Only the type sets it apart, for the row passed to the
  /// updated-row check.
  /// </summary>
  public class ValidateRowUpdatedArgs : ContextArgs
  {
    private DataRow _row;

    public DataRow row
    {
      get
      {
        return _row;
      }
    }

    public ValidateRowUpdatedArgs (DataRow row)
    {
      _row = row;
    }
  }

  public class BeforeUpdateArgs : OwnerDataArgs
  {
    public BeforeUpdateArgs (DataSet dataSet, Object ownerData) : base(dataSet, ownerData)
    {
    }
  }

  /// <summary>
  /// Lookup-value read arguments: the names of the fields to return plus the filter values. Both
  /// arrays are stored as given, without copying or validation.
  /// </summary>
  public class DoReadLookupValuesArgs : OwnerDataArgs
  {
    private string[] _resultFields;
    private Object[] _filter;

    public string[] resultFields
    {
      get
      {
        return _resultFields;
      }
    }

    public Object[] filter
    {
      get
      {
        return _filter;
      }
    }

    public DoReadLookupValuesArgs(DataSet dataSet, string[] resultFields, Object[] filter, Object ownerData) : base(dataSet, ownerData)
    {
      _resultFields = resultFields;
      _filter = filter;
    }
  }

  /// <summary>
  /// Lookup-view read: a filter array on top of the data set and owner object.
  /// </summary>
  public class DoReadLookupViewArgs : OwnerDataArgs
  {
    private Object[] _filter;

    public Object[] filter
    {
      get
      {
        return _filter;
      }
    }

    public DoReadLookupViewArgs(DataSet dataSet, Object[] filter, Object ownerData) : base(dataSet, ownerData)
    {
      _filter = filter;
    }
  }

  public class DoSaveRecordArgs : OwnerDataArgs
  {
    public DoSaveRecordArgs (DataSet dataSet, Object ownerData) : base(dataSet, ownerData)
    {
    }
  }

  /// <summary>
  /// Record read arguments. primaryKey holds the key values as passed, and nothing here checks them
  /// against the table's key columns.
  /// </summary>
  public class DoReadRecordArgs : OwnerDataArgs
  {
    private Object[] _primaryKey;

    public Object[] primaryKey
    {
      get
      {
        return _primaryKey;
      }
    }

    public DoReadRecordArgs(DataSet dataSet, Object[] primaryKey, Object ownerData) : base(dataSet, ownerData)
    {
      _primaryKey = primaryKey;
    }
  }

  /// <summary>
  /// Holds the table whose default values are requested plus an owner object. It derives from
  /// ContextArgs directly rather than through DataSetArgs.
  /// </summary>
  public class DoGetDefaultValuesArgs : ContextArgs
  {
    private DataTable _table;
    private object _ownerData;

    public DataTable table
    {
      get
      {
        return _table;
      }
    }

    public object ownerData
    {
      get
      {
        return _ownerData;
      }
    }

    public DoGetDefaultValuesArgs(DataTable table, object ownerData)
    {
      _ownerData = ownerData;
      _table = table;
    }
  }

  public class DoGetDataSetArgs : DataSetArgs
  {
    public DoGetDataSetArgs(DataSet dataSet) : base(dataSet)
    {
    }
  }

  /// <summary>
  /// Parameter-loading arguments pairing an application parameters object with the DataTable the
  /// load works on.
  /// </summary>
  public class DoLoadParamsArgs : EventArgs
  {
    private SOLRITRAApplicationParamsBase _ApplicationParamsBase;
    private DataTable _Table;

    public DoLoadParamsArgs(SOLRITRAApplicationParamsBase applicationParamsBase, DataTable table)
    {
      _ApplicationParamsBase = applicationParamsBase;
      _Table = table;
    }

    public SOLRITRAApplicationParamsBase ApplicationParamsBase
    {
      get
      {
        return _ApplicationParamsBase;
      }
    }

    public DataTable Table
    {
      get
      {
        return _Table;
      }
    }


  }

  /// <summary>
  /// Read-data arguments pairing the application parameters object with the DataSet being read.
  /// </summary>
  public class DoReadDataArgs : EventArgs
  {
    private SOLRITRAApplicationParamsBase _ApplicationParamsBase;
    private DataSet _DataSet;

    public DoReadDataArgs(SOLRITRAApplicationParamsBase applicationParamsBase, DataSet dataSet)
    {
      _ApplicationParamsBase = applicationParamsBase;
      _DataSet = dataSet;
    }

    public SOLRITRAApplicationParamsBase ApplicationParamsBase
    {
      get
      {
        return _ApplicationParamsBase;
      }
    }

    public DataSet DataSet
    {
      get
      {
        return _DataSet;
      }
    }


  }

  public class DoBeforeUpdateArgs : EventArgs
  {
    private DataSet _DataSet;

    public DoBeforeUpdateArgs(DataSet dataSet)
    {
      _DataSet = dataSet;
    }

    public DataSet DataSet
    {
      get
      {
        return _DataSet;
      }
    }


  }

  public class DoUpdateDataArgs : EventArgs
  {
    private DataSet _DataSet;
    public DoUpdateDataArgs(DataSet dataSet)
    {
      _DataSet = dataSet;
    }
    public DataSet DataSet
    {
      get
      {
        return _DataSet;
      }
    }
  }

  /// <summary>
  /// After-update arguments. The application parameters object is exposed as ParamsBase rather than
  /// ApplicationParamsBase as in the neighbouring classes.
  /// </summary>
  public class DoAfterUpdateArgs : EventArgs
  {
    private SOLRITRAApplicationParamsBase _ParamsBase;
    private DataSet _DataSet;

    public DoAfterUpdateArgs(SOLRITRAApplicationParamsBase paramsBase, DataSet dataSet)
    {
      _ParamsBase = paramsBase;
      _DataSet = dataSet;
    }

    public SOLRITRAApplicationParamsBase ParamsBase
    {
      get
      {
        return _ParamsBase;
      }
    }

    public DataSet DataSet
    {
      get
      {
        return _DataSet;
      }
    }


  }

  /// <summary>
  /// Password-change arguments. Old and new passwords, the user and the UpperCase flag are stored
  /// exactly as given, and no case conversion or hashing happens in this class.
  /// </summary>
  public class UpdatePasswordArgs : EventArgs
  {
    private String _OldPassword;
    private String _NewPassword;
    private String _User;
    private Boolean _UpperCase;

    public UpdatePasswordArgs(String OldPassword, String NewPassword, String User, Boolean UpperCase)
    {
      _OldPassword = OldPassword;
      _NewPassword = NewPassword;
      _User        = User;
      _UpperCase   = UpperCase;
    }

    public String OldPassword
    {
      get
      {
        return _OldPassword;
      }
    }

    public String NewPassword
    {
      get
      {
        return _NewPassword;
      }
    }

    public String User
    {
      get
      {
        return _User;
      }
    }

    public Boolean UpperCase
    {
      get
      {
        return _UpperCase;
      }
    }
  }

  /// <summary>
  /// Base for API events that carry one record DTO. The field is protected so subclasses can reach
  /// it, while outside code only reads it through ViewModel.
  /// </summary>
  public class SOLRITRAApiRecordEventArgs : EventArgs
  {
    protected SOLRITRABaseDTO _viewModel;

    public SOLRITRAApiRecordEventArgs(SOLRITRABaseDTO record)
    {
      _viewModel = record;
    }

    public SOLRITRABaseDTO ViewModel
    {
      get
      {
        return _viewModel;
      }
    }
  }

  /// <summary>
  /// Pre-query arguments for the API list read. The query object is shared by reference, so a
  /// handler can adjust it before it is used.
  /// </summary>
  public class DoGetAllPreArgs : EventArgs
  {
    private SOLRITRAApiQuery _query;

    public DoGetAllPreArgs(SOLRITRAApiQuery query)
    {
      _query = query;
    }

    public SOLRITRAApiQuery query
    {
      get
      {
        return _query;
      }
    }
  }

  /// <summary>
  /// Post-query list arguments. Unlike its neighbours it does not derive from EventArgs. The
  /// sequence is stored as received and is not enumerated or copied here.
  /// </summary>
  public class DoGetAllPostArgs
  {
    protected IEnumerable<SOLRITRABaseDTO> _viewModel;

    public DoGetAllPostArgs(IEnumerable<SOLRITRABaseDTO> viewModel)
    {
      _viewModel = viewModel;
    }

    public IEnumerable<SOLRITRABaseDTO> ViewModel
    {
      get
      {
        return _viewModel;
      }
    }
  }

  /// <summary>
  /// Adds only a type identity to the record base, for the hook after a single record read.
  /// </summary>
  public class DoGetPostArgs : SOLRITRAApiRecordEventArgs
  {
    public DoGetPostArgs(SOLRITRABaseDTO record) : base(record)
    {
    }
  }

  /// <summary>
  /// Evento disparado antes da consulta de lookup.
  /// </summary>
  public class DoGetLookUpAllPreArgs : EventArgs
  {
    private SOLRITRAApiQuery _query;

    public DoGetLookUpAllPreArgs(SOLRITRAApiQuery query)
    {
      _query = query;
    }

    public SOLRITRAApiQuery query
    {
      get
      {
        return _query;
      }
    }
  }

  /// <summary>
  /// Evento disparado após a consulta de lookup.
  /// </summary>
  public class DoGetLookUpAllPostArgs
  {
    protected IEnumerable<SOLRITRABaseDTO> _viewModel;

    public DoGetLookUpAllPostArgs(IEnumerable<SOLRITRABaseDTO> viewModel)
    {
      _viewModel = viewModel;
    }

    public IEnumerable<SOLRITRABaseDTO> ViewModel
    {
      get
      {
        return _viewModel;
      }
    }
  }

  /// <summary>
  /// Evento disparado após a consulta de lookup de um registro especifico.
  /// </summary>
  public class DoGetLookUpPostArgs : SOLRITRAApiRecordEventArgs
  {
    public DoGetLookUpPostArgs(SOLRITRABaseDTO record) : base(record)
    {
    }
  }

  /// <summary>
  /// Type identity for the record hook before a POST. DoPostPostArgs and DoPutPostArgs below follow
  /// the same pattern for the hooks after POST and PUT.
  /// </summary>
  public class DoPostPreArgs : SOLRITRAApiRecordEventArgs
  {
    public DoPostPreArgs(SOLRITRABaseDTO record) : base(record)
    {
    }
  }

  public class DoPostPostArgs : SOLRITRAApiRecordEventArgs
  {
    public DoPostPostArgs(SOLRITRABaseDTO record) : base(record)
    {
    }
  }

  public class DoPutPostArgs : SOLRITRAApiRecordEventArgs
  {
    public DoPutPostArgs(SOLRITRABaseDTO record) : base(record)
    {
    }
  }

  /// <summary>
  /// Evento disparado após o PATCH.
  /// </summary>
  public class DoPatchPostArgs : SOLRITRAApiRecordEventArgs
  {
    public DoPatchPostArgs(SOLRITRABaseDTO record) : base(record)
    {
    }
  }


  /// <summary>
  /// Forwards the identifier string unchanged to the delete-event base.
  /// </summary>
  public class DoDeletePreArgs : SOLRITRAApiDeleteEventArgs
  {
    public DoDeletePreArgs(string id) : base(id)
    {
    }
  }

  /// <summary>
  /// Forwards the identifier string unchanged to the delete-event base.
  /// </summary>
  public class DoDeletePostArgs : SOLRITRAApiDeleteEventArgs
  {
    public DoDeletePostArgs(string id) : base(id)
    {
    }
  }

  /// <summary>
  /// Parâmetro para o GetAllSqlBuilder
  /// </summary>
  public class DoGetAllSqlBuilderArgs : EventArgs
  {
    private string _sql;

    public DoGetAllSqlBuilderArgs(string sql)
    {
      _sql = sql;
    }

    /// <summary>
    /// Writable, so a handler can replace the SQL text that the caller reads back after raising the
    /// event. Any string, including null, is accepted here.
    /// </summary>
    public string Sql 
    { 
      get { return _sql; }
      set { _sql = value; }
    }
  }
}
