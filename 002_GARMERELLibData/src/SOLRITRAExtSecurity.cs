/*
 * Works out row-level data security filters for a query from the current user's branch (filial)
 * and cost-center (ccusto) profile filters, and applies them to SQL text or to a filled DataTable.
 * GetSecurity does the work. It finds the query's origin tables and reads the data dictionary for
 * columns tagged with a security column. It then loads the user's profile filter ids and turns
 * each id into an expression with <...> placeholders. Finally it writes real column names into two
 * results: SqlFilter for command text and DataSetFilter for DataTable.Select. Static caches shared
 * by every instance keep the per-query result, the per-user filter and each per-profile partial
 * filter, and an instance computes only once because the Initialized flag then holds its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Runtime.Serialization;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Data.Properties;


namespace GARMEREL.Lib.Data {
  /// <summary>
  /// SOLRITRAExtSecurity cria lógica de segurança de acordo com
  /// o SQL passado.
  /// </summary>
  public class SOLRITRAExtSecurity : IDisposable {

    #region Static Members

    /// <summary>
    /// Expiry shared by the five caches declared below, so a changed profile filter can take up to
    /// this long to show up in cached results.
    /// </summary>
    private static readonly TimeSpan SecurityCacheTimeOut = TimeSpan.FromMinutes(15);
    /// <summary>
    /// Guards only the reads and writes of _sqlSecurityCache made by GetSecurityFromCache and
    /// SetSecurityOnCache; an infinite timeout (-1) is used on both sides.
    /// </summary>
    private static readonly ReaderWriterLock _rwl = new ReaderWriterLock();

    /// <summary>
    /// This file only clears this cache, in ClearAllCaches, with entries typed as lists of
    /// RMSSQLTablesExtractorItem.
    /// </summary>
    internal static readonly IRMSCacheService SqlExtractedTablesCache = CacheService.CreateLimitedSizeWithTimeoutCache(typeof(SOLRITRAExtSecurity),
      "SqlExtractedTablesCache", SecurityCacheTimeOut, SecurityCacheMaxSize, CacheIsolation.NoIsolation, true);

    /// <summary>
    /// This file only clears this cache, in ClearAllCaches, with entries typed as string
    /// dictionaries.
    /// </summary>
    internal static readonly IRMSCacheService ParsedQueriesCache = CacheService.CreateLimitedSizeWithTimeoutCache(typeof(SOLRITRAExtSecurity),
      "ParsedQueriesCache", SecurityCacheTimeOut, SecurityCacheMaxSize, CacheIsolation.NoIsolation, true);

    /// <summary>
    /// Holds the final SecFilter per query, keyed by GetCacheKey on the SQL text (plus the extract
    /// item's table name when one is given).
    /// </summary>
    private static readonly IRMSCacheService _sqlSecurityCache = CacheService.CreateLimitedSizeWithTimeoutCache(typeof(SOLRITRAExtSecurity),
      "_sqlSecurityCache", SecurityCacheTimeOut, SecurityCacheMaxSize, CacheIsolation.NoIsolation, true);

    /// <summary>
    /// Holds the user-level filter per security column (IDFILTROFILIAL or IDFILTROCCUSTO), still
    /// carrying &lt;...&gt; placeholders, so one entry serves every table and query of that user.
    /// </summary>
    private static readonly IRMSCacheService _sqlTotalFilterCache = CacheService.CreateLimitedSizeWithTimeoutCache(typeof(SOLRITRAExtSecurity),
      "_sqlTotalFilterCache", SecurityCacheTimeOut, SecurityCacheMaxSize, CacheIsolation.NoIsolation, true);

    /// <summary>
    /// Holds each profile row's partial filter, keyed by company, filter id and column name, so
    /// users sharing a profile filter reuse the same entry.
    /// </summary>
    private static readonly IRMSCacheService _sqlPartialFilterCache = CacheService.CreateLimitedSizeWithTimeoutCache(typeof(SOLRITRAExtSecurity),
      "_sqlPartialFilterCache", SecurityCacheTimeOut, SecurityCacheMaxSize, CacheIsolation.NoIsolation, true);


    /// <summary>
    /// Reference wrapper for a filter string so it can be stored in and read from the typed caches;
    /// an empty Item is a valid cached value.
    /// </summary>
    public class CacheStringValue {

      public string Item;
    }

    /// <summary>
    /// Pairs the two filter forms computed for one query so a cache hit restores both at once; it
    /// is marked for data-contract and binary serialization.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example/", IsReference = true), Serializable()]
    private class SecFilter {

      public SecFilter(string sqlFilter, string dataSetFilter) {
        SQLfilter = sqlFilter;
        DataSetFilter = dataSetFilter;
      }

      [DataMember()]
      public string SQLfilter { get; set; }

      [DataMember()]
      public string DataSetFilter { get; set; }
    }


    /// <summary>
    /// Limpa todos os caches de segurança
    /// </summary> 
    public static void ClearAllCaches() {
      // Each Clear call names the entry type that cache holds, so the type here must match what
      // Put stores.
      _sqlSecurityCache.Clear<SecFilter>();
      SqlExtractedTablesCache.Clear<List<RMSSQLTablesExtractorItem>>();
      ParsedQueriesCache.Clear<Dictionary<string, string>>();
      _sqlTotalFilterCache.Clear<CacheStringValue>();
      _sqlPartialFilterCache.Clear<CacheStringValue>();
    }

    /// <summary>
    /// Read from configuration on first access and then kept for the life of the process; the
    /// static cache initializers above already read it while the class initializes.
    /// </summary>
    static int? _securityCacheMaxSize = null;

    internal static int SecurityCacheMaxSize {
      get {
        if(!_securityCacheMaxSize.HasValue)
          _securityCacheMaxSize = Settings.Default.GetValue<int>(RMSCONFIGOPTIONSENUM.SECURITYCACHESIZE, true);
        return _securityCacheMaxSize.Value;
      }
    }

    /// <summary>
    /// Same lazy, read-once pattern as the cache size; when false, every cache lookup and store in
    /// this class is skipped and filters are rebuilt on each GetSecurity.
    /// </summary>
    static bool? _useSecurityCache = null;
    internal static bool UseSecurityCache {
      get {
        if(!_useSecurityCache.HasValue)
          _useSecurityCache = Settings.Default.GetValue<bool>(RMSCONFIGOPTIONSENUM.USESECURITYCACHE, true);
        return _useSecurityCache.Value;
      }
    }

    #endregion
    /// <summary>
    /// Filter names handed to SOLRITRAFilter when the partial filter for a branch or cost-center
    /// filter id is looked up.
    /// </summary>
    private const string _filterNameFilial = "<FiltroSegFilial>";
    private const string _filterNameCCusto = "<FiltroSegCCusto>";
    /// <summary>
    /// Extended-property key under which a DataTable carries the SQL text it was filled from;
    /// GetSQLText reads it to build cache keys.
    /// </summary>
    private const string _SQL = "@SQL";
    /// <summary>
    /// Identity of the caller, used in cache keys and in the profile query; set from the principal
    /// in the constructor or overwritten by the overloads that take explicit codes.
    /// </summary>
    private int _codColigada;
    private string _codUsuario;
    private string _codSistema;

    /// <summary>
    /// Set by ValidateSQL when a filter exists but could not be inserted into the SQL text, meaning
    /// the rows would have to be checked after filling.
    /// </summary>
    private bool _validateAfterFill = false;
    private string _sqlFilter = string.Empty;
    /// <summary>
    /// Once true, GetSecurity returns at once and keeps the earlier SqlFilter and DataSetFilter, so
    /// an instance serves one query; set it back to false to recompute.
    /// </summary>
    private bool _initialized = false;
    private string _dataSetFilter = string.Empty;
    /// <summary>
    /// When true, filter placeholders are replaced with table-qualified SQL aliases; when false,
    /// bare dictionary column names are used.
    /// </summary>
    private bool _prefixTable = true;

    /// <summary>
    /// With no principal, the identity fields stay at their defaults; a null CodSistema then makes
    /// IsSecurityOn false, so nothing is filtered.
    /// </summary>
    public SOLRITRAExtSecurity(IDbServices dbs) {
      DBS = dbs;
      if( SOLRITRAContextManager.Principal != null) {
        _codColigada = Convert.ToInt32(SOLRITRAContextManager.Principal.CodColigada);
        _codSistema = SOLRITRAContextManager.Principal.CodSistema;
        _codUsuario = SOLRITRAContextManager.Principal.Identity.Name;
      }
    }

    public IDbServices DBS { get; private set; }

    public bool ValidateAfterFill {
      get { return _validateAfterFill; }
      set { _validateAfterFill = value; }
    }

    /// <summary>
    /// Retorna o filtro de segurança resultante da execução do método GetSecurity.
    /// </summary>
    public string SqlFilter {
      get { return _sqlFilter; }
      set { _sqlFilter = value; }
    }

    public bool Initialized {
      get { return _initialized; }
      set { _initialized = value; }
    }

    /// <summary>
    /// Retorna o filtro de segurança resultante da execução do método GetSecurity.
    /// </summary>
    public string DataSetFilter { get => _dataSetFilter; set => _dataSetFilter = value; }


    public int CodColigada {
      get { return _codColigada; }
    }

    public string CodUsuario {
      get { return _codUsuario; }
    }

    public string CodSistema {
      get { return _codSistema; }
    }

    public bool PrefixTable {
      get { return _prefixTable; }
      set { _prefixTable = value; }
    }

    /// <summary>
    /// Security applies only when all of these hold: a system code is known, the DBS is not
    /// skipping security, a principal exists and is not running as a service, and at least one of
    /// branch or cost-center security is enabled.
    /// </summary>
    public bool IsSecurityOn() {
      return !string.IsNullOrEmpty(CodSistema) &&
             !DBS.SkipSecurity &&
             ((SOLRITRAContextManager.Principal != null) &&
             (!SOLRITRAContextManager.Principal.RunningAtService) &&
             ((SOLRITRAContextManager.Principal.UseFilialSecurity) || (SOLRITRAContextManager.Principal.UseCCustoSecurity)));
    }

    /// <summary>
    /// Validação da consulta SQL, para realizar segurança de dados
    /// </summary>
    /// <param name="sqlText">Texto do comando</param>
    /// <param name="parameters">Parametros passados</param>
    /// <param name="table">Validação de datatable</param>
    public void ValidateSQL(ref string sqlText, object[] parameters, ref DataTable table, RMSSQLTablesExtractorItem extractItem) {
      // Reset first so a stale true from an earlier call cannot survive a call that finds no
      // filter.
      ValidateAfterFill = false;
      GetSecurity(table, null, sqlText, extractItem);
      if(!string.IsNullOrEmpty(SqlFilter) &&
         ((sqlText.IndexOf("/*WHERE*/", StringComparison.InvariantCultureIgnoreCase) > -1) ||
          (sqlText.IndexOf("/*AND*/", StringComparison.InvariantCultureIgnoreCase) > -1) ||
          (sqlText.IndexOf("/*OR*/", StringComparison.InvariantCultureIgnoreCase) > -1))) {
        // From here the command itself enforces the filter, so no validation after fill is needed.
        sqlText = DbServices.InsertFilterCondition(sqlText, SqlFilter);
        ValidateAfterFill = false;
      }
      else
        ValidateAfterFill = !string.IsNullOrEmpty(SqlFilter);

      // A filter exists but the SQL has no marker: the two query-console data servers only log the
      // SQL, while any other server fails with the first 200 characters of the text.
      if(ValidateAfterFill) {
        if(DBS.DataServerName.Equals("SOLRITRAConsSQLExecServer", StringComparison.InvariantCultureIgnoreCase) || (DBS.DataServerName.Equals("GlbConsultaSQLProvider", StringComparison.InvariantCultureIgnoreCase)))
          DBS.AddLog(sqlText, Resources.SLibValidSegurancaLogConsSql);
        else
          throw new SOLRITRAApplicationException(string.Format(Resources.SLibValidSegurancaSentencaPossuiCoringa, DBS.DataServerName, sqlText.Length >= 200 ? sqlText.Substring(0, 200) : sqlText));
      }
    }

    /// <summary>
    /// Same as the four-argument overload with no extract item, so the cache key is the SQL text
    /// alone.
    /// </summary>
    public void ValidateSQL(ref string sqlText, object[] parameters, ref DataTable table) {
      ValidateSQL(ref sqlText, parameters, ref table, null);
    }

    /// <summary>
    /// Retorna o filtro de segurança de acordo com o Sql passado.
    /// </summary>
    /// <param name="sqlText">Texto do comando</param>
    /// <param name="parameters">Parametros passados</param>
    /// <param name="prefixTable">Prefixo da tabela informada</param>
    public string GetSQLFilter(string sqlText, object[] parameters, bool prefixTable, int codColigada, string codSistema, string codUsuario) {
      // Overrides the identity taken from the principal; the values stay on the instance for later
      // calls too.
      _codColigada = codColigada;
      _codSistema = codSistema;
      _codUsuario = codUsuario;

      return GetSQLFilter(sqlText, parameters, prefixTable);
    }

    public string GetSQLFilter(string sqlText, object[] parameters, bool prefixTable) {
      return GetSQLFilter(sqlText, parameters, prefixTable, null);
    }

    /// <summary>
    /// Sets PrefixTable for the instance, then derives a schema-only table for the command so
    /// origin tables and column origins are known without running the query.
    /// </summary>
    public string GetSQLFilter(string sqlText, object[] parameters, bool prefixTable, string[] tablesToFilter) {
      _prefixTable = prefixTable;

      DataTable schemaTable = null;
      using(DbCommand cmd = DBS.CreateCommand(sqlText, parameters)) {
        schemaTable = DBS.CreateTableFromSchema("RESULT", cmd, false);
      }
      // Passes a null extract item, so aliases come from RMSSQLTablesExtractor and the cache key
      // is the bare SQL text.
      GetSecurity(schemaTable, tablesToFilter, sqlText, null);

      return SqlFilter;
    }

    public string GetDataTableFilter(DataTable table) {
      GetSecurity(table, null, GetSQLText(table), null);

      return DataSetFilter;
    }

    public void ValidateTable(ref DataTable table) {
      ValidateTable(ref table, false);
    }

    public void ValidateTable(ref DataTable table, bool trowSecurityException) {
      ValidateTable(ref table, null, trowSecurityException);
    }

    /// <summary>
    /// Overrides the identity before validating, as in the matching GetSQLFilter overload.
    /// </summary>
    public void ValidateTable(ref DataTable table, string[] originTables, int codColigada, string codSistema, string codUsuario) {
      _codColigada = codColigada;
      _codSistema = codSistema;
      _codUsuario = codUsuario;
      ValidateTable(ref table, originTables, false);
    }

    /// <summary>
    /// Removes from the table every current row that fails DataSetFilter, or throws instead when
    /// trowSecurityException is true.
    /// </summary>
    public void ValidateTable(ref DataTable table, string[] originTables, bool trowSecurityException) {
      GetSecurity(table, originTables, GetSQLText(table), null);

      // A SQL filter without a DataSetFilter means no result column could be matched to the
      // secured columns, so the rows cannot be checked and the call fails.
      if(string.IsNullOrEmpty(DataSetFilter) && !string.IsNullOrEmpty(SqlFilter))
        throw new SOLRITRAApplicationException(string.Format(Resources.SLibValidSegurancaExtConsultaSQLNaoPossuiColunas, DBS.DataServerName));

      if(!string.IsNullOrEmpty(DataSetFilter)) {
        // Selects the rows that fail the filter by negating it; for example a filter "CODFILIAL =
        // 1" becomes "not (CODFILIAL = 1)".
        DataRow[] arrToRemove = table.Select(string.Format("not ({0})", DataSetFilter), string.Empty, DataViewRowState.CurrentRows);
        DataRow[] arrToRemoveOriginal = null;
        // Original row versions are checked only when no current row fails, which lets a failing
        // deleted or modified row still raise the exception.
        if(arrToRemove.Length == 0)
          arrToRemoveOriginal = table.Select(string.Format("not ({0})", DataSetFilter), string.Empty, DataViewRowState.OriginalRows);

        // The OR short-circuits: arrToRemoveOriginal is read only when arrToRemove is empty, and
        // in that case it has been assigned.
        if(trowSecurityException && ((arrToRemove.Length != 0) || (arrToRemoveOriginal.Length != 0)))
          throw new SOLRITRAExtSecurityException(string.Format(Resources.SLibValidSegurancaExtLinhasDataTableForaFiltroSeguranca,
                                            DBS.DataServerName, table.TableName));

        // Only current rows are removed; rows found only through their original versions can make
        // the call throw but are left in place.
        for(int i = 0; i < arrToRemove.Length; i++)
          table.Rows.Remove(arrToRemove[i]);
      }
    }

    /// <summary>
    /// Copies column-level origin table and origin name from a schema table to the same-named
    /// columns of a data table, plus the table-level origin, so origin-based lookups such as
    /// GetDTColumnNameFromOrigin work on the data table.
    /// </summary>
    internal void UpdateOriginFromShema(DataTable dtFromSchema, DataTable table) {
      foreach (DataColumn col in dtFromSchema.Columns) {
        if (table.Columns.Contains(col.ColumnName))
          DataProps.SetProps(table.Columns[col.ColumnName],
                             ColProps.OriginTable, DataProps.GetProps(col, ColProps.OriginTable),
                             ColProps.OriginName, DataProps.GetProps(col, ColProps.OriginName));
      }
      DataProps.SetProps(table, TabProps.OriginTable, DataProps.GetProps(dtFromSchema, TabProps.OriginTable));
    }

    private void GetSecurity(DataTable schemaTable, string[] originTables, string sqlText, RMSSQLTablesExtractorItem extractItem) {
      // Returns with the filters unchanged when security is off or this instance has already
      // computed them.
      if(!IsSecurityOn() || Initialized)
        return;

      // Marked before the work starts, so an early return below still leaves the instance
      // initialized with null filters.
      Initialized = true;
      DataSetFilter = null;
      SqlFilter = null;

      // A cache hit restores both filters and skips the dictionary and profile queries.
      if(GetSecurityFromCache(sqlText, extractItem))
        return;

      // Origin tables come from the caller or from the table itself: first the update-parts
      // extended property, then the OriginTable property when it holds a string array.
      if(originTables == null) {
        if(schemaTable.ExtendedProperties.ContainsKey(DBS.UpdatePartsExtendedProp))
          originTables = (string[])schemaTable.ExtendedProperties[DBS.UpdatePartsExtendedProp];
        else if (DataProps.GetProps(schemaTable, TabProps.OriginTable) is string[])
          originTables = (string[])DataProps.GetProps(schemaTable, TabProps.OriginTable);
      }
      // No known origin tables means no filter; this case is not cached and is checked again for
      // each new instance.
      if(originTables == null)
        return;

      if(originTables.Length == 0)
        return;

      // Example: { "TAB", "O'X" } gives "'TAB', 'O''X'" for the dictionary query's IN list.
      string inValues = GetInValues(originTables);

      DataTable dtFiltroSeg = null;

      // dtFiltroSeg is passed by reference so the user's profile rows load at most once and are
      // reused by the cost-center pass.
      if(SOLRITRAContextManager.Principal.UseFilialSecurity) {
        DataTable dtTablesFilial = GetFilterTableDicFilial(inValues);
        GetFilterForTable(schemaTable, dtTablesFilial, ref dtFiltroSeg, new SOLRITRASecExtDs.GFILTROFILIALDataTable(),
                          "IDFILTROFILIAL", _filterNameFilial, sqlText, extractItem);
      }

      // The cost-center pass adds to the same SqlFilter and DataSetFilter built by the branch
      // pass.
      if(SOLRITRAContextManager.Principal.UseCCustoSecurity) {
        DataTable dtTablesCCusto = GetFilterTableDicCCusto(inValues);
        GetFilterForTable(schemaTable, dtTablesCCusto, ref dtFiltroSeg, new SOLRITRASecExtDs.GFILTROCENTROCUSTODataTable(),
                          "IDFILTROCCUSTO", _filterNameCCusto, sqlText, extractItem);
      }
      // Stores the result even when both filters are still null, so later instances also get "no
      // filter" straight from the cache.
      SetSecurityOnCache(sqlText, extractItem);
    }

    private void SetSecurityOnCache(string sqlText, RMSSQLTablesExtractorItem extractItem) {
      if(string.IsNullOrEmpty(sqlText)) return;
      if(UseSecurityCache) {
        _rwl.AcquireWriterLock(-1);
        try {
          // The extract item's table name is part of the key because the same SQL gives different
          // filters for different table occurrences.
          string cacheKey = string.Empty;
          if (extractItem == null)
            cacheKey = GetCacheKey(sqlText);
          else
            cacheKey = GetCacheKey(sqlText + "__" + extractItem.TableName);

          // Stores only if absent, so the first result cached for a key stays until it expires.
          if(_sqlSecurityCache.Get<SecFilter>(cacheKey) == null)
            _sqlSecurityCache.Put(cacheKey, new SecFilter(SqlFilter, DataSetFilter));
        }
        finally {
          _rwl.ReleaseWriterLock();
        }
      }
    }

    /// <summary>
    /// Returns true and fills both filters only on a cache hit; an empty SQL text or disabled
    /// caching always returns false.
    /// </summary>
    private bool GetSecurityFromCache(string sqlText, RMSSQLTablesExtractorItem extractItem) {
      if(string.IsNullOrEmpty(sqlText)) return false;
      bool ret = false;
      if(UseSecurityCache) {
        _rwl.AcquireReaderLock(-1);
        try {
          SecFilter sf = null;
          if (extractItem == null)
            sf = _sqlSecurityCache.Get<SecFilter>(GetCacheKey(sqlText));
          else
            sf = _sqlSecurityCache.Get<SecFilter>(GetCacheKey(sqlText + "__" + extractItem.TableName));

          if(sf != null) {
            DataSetFilter = sf.DataSetFilter;
            SqlFilter = sf.SQLfilter;
            ret = true;
          }
        }
        finally {
          _rwl.ReleaseReaderLock();
        }
      }
      return ret;
    }

    /// <summary>
    /// Example: company 1, system "G", user "u", PrefixTable true, global records false gives
    /// "1GuTrueFalse" + SQL + "|" + database id; any of these values changing gives a new entry.
    /// </summary>
    private string GetCacheKey(string sqlText) {
      return $"{CodColigada}{CodSistema}{CodUsuario}{PrefixTable}{DBS.AllowGlobalRecordsInSecurity}{sqlText}|{DBS.DatabaseId}";
    }

    /// <summary>
    /// Leaves out the SQL and table, because the user-level filter still has placeholders and is
    /// the same for every table.
    /// </summary>
    private string GetTotalFilterCacheKey(int codColigada, string codSistema, string codUsuario, bool allowGlobalRecordsInSecurity, string colFilterName) {
      return $"{codColigada}{codSistema}{codUsuario}{allowGlobalRecordsInSecurity}{colFilterName}|{DBS.DatabaseId}";
    }

    /// <summary>
    /// Depends only on the profile row's company and filter id, not on the user, so identical
    /// profile filters share one entry.
    /// </summary>
    private string GetPartialFilterCacheKey(DataRow drFiltroSeg, string colFilterName) {
      return $"{drFiltroSeg["CODCOLIGADA"]}{drFiltroSeg[colFilterName]}{colFilterName}|{DBS.DatabaseId}";
    }

    /// <summary>
    /// Maps "TABLE.COLUMN" to the alias of the schema column whose $Origin matches, ignoring case;
    /// with no match it returns the qualified name itself, e.g. "TAB.CODFILIAL".
    /// </summary>
    private string GetColumnAlias(string originTableName, string originColumnName, DataTable schemaTable) {
      string originAlias = string.Format("{0}.{1}", originTableName, originColumnName);

      foreach (DataColumn dc in schemaTable.Columns) {
        // Only columns that carry an $Alias are checked, and the first match wins.
        if (dc.ExtendedProperties.Contains("$Alias")) {
          if (dc.ExtendedProperties["$Origin"].ToString().Equals(originAlias, StringComparison.InvariantCultureIgnoreCase)) {
            originAlias = dc.ExtendedProperties["$Alias"].ToString();
            break;
          }
        }
      }

      return originAlias;
    }

    /// <summary>
    /// Builds the user's filter for one security column (branch or cost center) and applies it to
    /// every dictionary table found for the query.
    /// </summary>
    private void GetFilterForTable(DataTable schemaTable, DataTable dtTables, ref DataTable dtFiltroSeg, DataTable dataSetShemaType,
                               string colFilterName, string filterName, string sqlText,
                               RMSSQLTablesExtractorItem extractItem) {
      string sqlTableFilter = string.Empty;

      // With no dictionary rows for the query's tables, this security type adds nothing.
      if(dtTables.Rows.Count > 0) {
        bool hasFilter = false;

        // On a cache hit the stored string is used as is, including an empty one, which leads to
        // the deny-all filter below.
        if (UseSecurityCache) {
          string cacheKey = GetTotalFilterCacheKey(CodColigada, CodSistema, CodUsuario, DBS.AllowGlobalRecordsInSecurity,
                                                   colFilterName);
          var entry = _sqlTotalFilterCache.Get<CacheStringValue>(cacheKey);
          if (entry != null) {
            sqlTableFilter = entry.Item;
            hasFilter = true;
          }
          else {
            sqlTableFilter = CreateExtendedSecurityFilterForUser(ref dtFiltroSeg, dataSetShemaType, colFilterName, filterName,
                             ref hasFilter);
            _sqlTotalFilterCache.Put(cacheKey, new CacheStringValue() { Item = sqlTableFilter });
          }
        }
        else {
          sqlTableFilter = CreateExtendedSecurityFilterForUser(ref dtFiltroSeg, dataSetShemaType, colFilterName, filterName,
                           ref hasFilter);
        }

        // The user has security dictionary tables but no usable profile filter, so "0 = 1" denies
        // every row; this assignment replaces any filter set by the earlier pass.
        if (sqlTableFilter.Equals(string.Empty))
          DataSetFilter = SqlFilter = "0 = 1";
        else
          ConcatExtendedSecurityFilterIntoTables(schemaTable, dtTables, sqlText, extractItem, sqlTableFilter);
      }
    }

    /// <summary>
    /// For each dictionary row, replaces &lt;SECCOLNAME&gt; and &lt;CODCOLIGADA&gt; in the user
    /// filter: once with SQL aliases to extend SqlFilter, and once with DataTable column names to
    /// extend DataSetFilter.
    /// </summary>
    private void ConcatExtendedSecurityFilterIntoTables(DataTable schemaTable, DataTable dtTables, string sqlText, 
                                                        RMSSQLTablesExtractorItem extractItem, string sqlTableFilter) 
    {
      for (int r = 0; r < dtTables.Rows.Count; r++) {

        // Each row starts from the untouched template, because Replace returns new strings and the
        // template is reused.
        string sqlText2 = sqlTableFilter;
        string sqlText3 = sqlTableFilter;
        string originTableName = Convert.ToString(dtTables.Rows[r]["TABELA"]);
        string originColumn = Convert.ToString(dtTables.Rows[r]["COLUNA"]);
        string originValorColumn = Convert.ToString(dtTables.Rows[r]["SECCOLIGADACOLUMN"]);

        string secColName = string.Format("<{0}>", dtTables.Rows[r]["SECCOLNAME"]);
        string secColCodColigadaName = "<CODCOLIGADA>";

        string colAlias = string.Empty;
        string colAliasCodColigada = string.Empty;

        List<string> inputArray = new List<string>();
        // Without an extract item there is one occurrence and index 0 is used; with one, the item
        // picks which occurrence of the table in the SQL this filter targets.
        int occurrences = -1;
        int currentOccurrence = -1;
        if (extractItem == null) {
          occurrences = 1;
          currentOccurrence = 0;
        }
        else {
          occurrences = extractItem.Occurrences;
          currentOccurrence = extractItem.CurrentOccurrence;
        }

        // Aliases are resolved from the SQL text: by scanning after FROM for the table's
        // occurrences when an extract item is given, otherwise from the extractor's list.
        if (PrefixTable) {
          if (extractItem != null)
            inputArray = GetTableAliases(originTableName, sqlText, occurrences);
          else {
            // With several tables only the entries equal to the origin table are kept, and index
            // currentOccurrence of that list is used below.
            var tables = RMSSQLTablesExtractor.Extract(sqlText).ToList();
            if (tables.Count == 0)
              inputArray.Add(originTableName);
            else if (tables.Count == 1)
              inputArray = tables;
            else
              inputArray = tables.Where(x => x == originTableName).ToList();
          }

          // Example: originColumn CODFILIAL on alias T gives "T.CODFILIAL", unless a schema column
          // declares that origin with its own alias.
          colAlias = GetColumnAlias(inputArray[currentOccurrence], originColumn, schemaTable);
          colAliasCodColigada = GetColumnAlias(inputArray[currentOccurrence], originValorColumn, schemaTable);
        }
        else {
          colAlias = originColumn;
          colAliasCodColigada = originValorColumn;
        }

        // Example: template "<CODFILIAL> IN (1,2)" with SECCOLNAME CODFILIAL becomes "T.CODFILIAL
        // IN (1,2)".
        sqlText2 = sqlText2.Replace(secColName, colAlias);
        sqlText2 = sqlText2.Replace(secColCodColigadaName, colAliasCodColigada);
        SqlFilter = SOLRITRAFilter.ConcatFilters(SqlFilter, sqlText2);

        // DataTable names are looked up by origin table and column, using the resolved alias when
        // one exists and the bare table name otherwise.
        string colName = GetDTColumnNameFromOrigin(schemaTable, inputArray.Count > 0 ? inputArray[currentOccurrence] : originTableName, originColumn);
        string colCodColigada = GetDTColumnNameFromOrigin(schemaTable, inputArray.Count > 0 ? inputArray[currentOccurrence] : originTableName, originValorColumn);
        // The DataSetFilter is extended only when both the secured column and its company column
        // appear in the result, so a query that leaves them out ends with an empty DataSetFilter.
        if (colName != null && colCodColigada != null) {
          sqlText3 = sqlText3.Replace(secColName, colName);
          sqlText3 = sqlText3.Replace(secColCodColigadaName, colCodColigada);

          DataSetFilter = SOLRITRAFilter.ConcatFilters(DataSetFilter, sqlText3);
        }
      }
    }

    /// <summary>
    /// Combines one partial filter per profile row into the user-level filter; hasFilter is set
    /// when at least one partial is found or taken from the cache.
    /// </summary>
    private string CreateExtendedSecurityFilterForUser(ref DataTable dtFiltroSeg, DataTable dataSetShemaType,
                                                       string colFilterName, string filterName, ref bool hasFilter) {
      string sqlTableFilter = string.Empty;
      string sqlTablePartialFilter = string.Empty;

      // Loads the profile rows only on the first call; later calls through the same reference
      // reuse them.
      if (dtFiltroSeg == null)
        dtFiltroSeg = GetFiltroSegPerfil();

      foreach (DataRow drFiltroSeg in dtFiltroSeg.Rows) {
        if (UseSecurityCache) {
          string cacheKey = GetPartialFilterCacheKey(drFiltroSeg, colFilterName);
          var entry = _sqlPartialFilterCache.Get<CacheStringValue>(cacheKey);
          // Cache hit: the stored partial is added here, since the builder that would normally add
          // it is not called.
          if (entry != null) {
            sqlTablePartialFilter = entry.Item;
            hasFilter = true;
            sqlTableFilter = SOLRITRAFilter.ConcatFilters(sqlTableFilter, sqlTablePartialFilter, false);
          }
          else {
            // Cache miss: the builder adds the partial to sqlTableFilter through the ref
            // parameter, and its return value is cached, including an empty one.
            sqlTablePartialFilter = CreateExtendedSecurityPartialFilter(dataSetShemaType, colFilterName, filterName,
                                                                 ref hasFilter, ref sqlTableFilter, drFiltroSeg);
            _sqlPartialFilterCache.Put(cacheKey, new CacheStringValue() { Item = sqlTablePartialFilter });
          }
        } else {
          CreateExtendedSecurityPartialFilter(dataSetShemaType, colFilterName, filterName, ref hasFilter,
                                              ref sqlTableFilter, drFiltroSeg);
        }
      }

      return sqlTableFilter;
    }

    /// <summary>
    /// Turns one profile row into a company-restricted filter: a profile row with no filter id, or
    /// with an id the filter lookup does not know, yields an empty string and leaves sqlTableFilter
    /// unchanged.
    /// </summary>
    private string CreateExtendedSecurityPartialFilter(DataTable dataSetShemaType, string colFilterName, string filterName,
                                                ref bool hasFilter, ref string sqlTableFilter, DataRow drFiltroSeg) {
      string sqlTablePartialFilter = string.Empty;
      // The filter lookup is scoped by the profile row's company, the filter name (branch or cost
      // center), the system and "G", with the schema table type that matches the security column.
      SOLRITRAFilter filterFiltroSeg = new SOLRITRAFilter(Convert.ToInt32(drFiltroSeg["CODCOLIGADA"]), filterName,
                                                 CodSistema, "G", dataSetShemaType, true);
      if (drFiltroSeg[colFilterName] != DBNull.Value) {
        SOLRITRAFilterItem filterItem = filterFiltroSeg.GetFilter(Convert.ToInt32(drFiltroSeg[colFilterName]));

        if (filterItem != null) {

          // Example: company 2 with global records allowed gives "(<CODCOLIGADA> IS NULL) OR
          // (<CODCOLIGADA> = 2 OR <CODCOLIGADA> = 0)", combined with the filter's own SQL
          // expression.
          sqlTablePartialFilter = SOLRITRAFilter.ConcatFilters(string.Format("(<CODCOLIGADA> IS NULL) OR (<CODCOLIGADA> = {0}{1})",
            drFiltroSeg["CODCOLIGADA"].ToString(), DBS.AllowGlobalRecordsInSecurity ? " OR <CODCOLIGADA> = 0" : ""),
            filterItem.Expression.GetSQLExpression(true, CultureInfo.CurrentCulture));

          sqlTableFilter = SOLRITRAFilter.ConcatFilters(sqlTableFilter, sqlTablePartialFilter, false);
          hasFilter = true;
        }
      }
      return sqlTablePartialFilter;
    }

    /// <summary>
    /// Returns one alias per occurrence of the table in the SQL, falling back to the table name
    /// when none follows it; for "SELECT * FROM TAB T (NOLOCK)" with TAB it returns ["T"].
    /// </summary>
    private List<string> GetTableAliases(string originTableName, string sqlText, int occurrences) {
      List<string> ret = new List<string>();
      int startSearch = 0;
      char[] chrs;
      for(int i = 0; i < occurrences; i++) {
        string tableAlias = string.Empty;

        // Empty SQL gives just the table name, whatever the number of occurrences.
        if(string.IsNullOrEmpty(sqlText))
          { ret.Add(originTableName); return ret;  }

        if (i == 0) {
          startSearch = sqlText.IndexOf("FROM", StringComparison.CurrentCultureIgnoreCase);
          chrs = sqlText.Substring(startSearch + 5).ToCharArray();
        }
        else {
          startSearch = GetTablePosition(sqlText, ret[i - 1], startSearch);
          chrs = sqlText.Substring(startSearch + ret[i -1].Length).TrimStart().ToCharArray();
        }

        // Each pass searches on from the previous match for the table as a whole word, then reads
        // the characters after it with leading spaces removed.
        startSearch = GetTablePosition(sqlText, originTableName, startSearch);
        chrs = sqlText.Substring(startSearch + originTableName.Length).TrimStart().ToCharArray();

        // Reads one word after the table name: a comma, a space, '(', '/' or a line break ends it.
        // A non-reserved word becomes the alias, while AS is dropped and the next word is read
        // instead. A reserved word such as WHERE, or no word at all, gives the table name.
        var aliasStarted = false;
        foreach(var chr in chrs) {
          if(chr == ',') {
            if(aliasStarted) ret.Add(tableAlias);
            else ret.Add(originTableName);
            break;
          }

          if(chr == ' ' || chr == '(' || chr == '/' || chr == '\r' || chr == '\n' || chr == '\t') {
            if(aliasStarted && !IsReservedWord(tableAlias)) {
              if(string.Compare(tableAlias, "AS", true) == 0) {
                aliasStarted = false; //reset alias
                tableAlias = string.Empty;
              }
              else { ret.Add(tableAlias); break; }
            }
            else { ret.Add(originTableName); break; }
          }
          else {
            aliasStarted = true; tableAlias += chr;
          }
        }
        // Text ended with no terminating character: take the word read so far if it is a valid
        // alias, else the table name; e.g. "FROM TAB AS X" yields "X".
        if(ret.Count == i)
          ret.Add(aliasStarted && !IsReservedWord(tableAlias) && string.Compare(tableAlias, "AS", true) != 0 ? tableAlias : originTableName);
      }
      return ret;
    }

    /// <summary>
    /// Finds textSearch as a whole word, ignoring case, at or after startIndex; returns 0 when no
    /// match is found.
    /// </summary>
    private int GetTablePosition(string sqlText, string textSearch, int startIndex) {
      Regex regex = new Regex(string.Format(@"\b{0}\b", textSearch), RegexOptions.IgnoreCase);
      Match match = regex.Match(sqlText, startIndex);
      if((match != null) && (string.IsNullOrEmpty(match.Value) == false))
          return match.Index;
      return 0;
    }

    /// <summary>
    /// Words that may follow a table name without being its alias; the comparison ignores case.
    /// </summary>
    private bool IsReservedWord(string aliasName) {
      if(string.Compare(aliasName, "WHERE", true) == 0) return true;
      if(string.Compare(aliasName, "JOIN", true) == 0) return true;
      if(string.Compare(aliasName, "INNER", true) == 0) return true;
      if(string.Compare(aliasName, "LEFT", true) == 0) return true;
      if(string.Compare(aliasName, "RIGHT", true) == 0) return true;
      if(string.Compare(aliasName, "OUTER", true) == 0) return true;
      if(string.Compare(aliasName, "NOLOCK", true) == 0) return true;
      if(string.Compare(aliasName, "ON", true) == 0) return true;
      return false;
    }

    /// <summary>
    /// Returns the first DataTable column whose origin table and origin column both match, compared
    /// with case, or null if none does.
    /// </summary>
    private string GetDTColumnNameFromOrigin(DataTable schemaTable, string originTableName, string originColumnName) {
      foreach(DataColumn column in schemaTable.Columns) {
        if(string.Compare(Convert.ToString(DataProps.GetProps(column, ColProps.OriginTable)), originTableName) == 0)
          if(string.Compare(Convert.ToString(DataProps.GetProps(column, ColProps.OriginName)), originColumnName) == 0)
            return column.ColumnName;
      }
      return null;
    }

    /// <summary>
    /// Loads the company and the branch and cost-center filter ids of every profile of the current
    /// user in the current system, grouped to remove duplicates.
    /// </summary>
    private DataTable GetFiltroSegPerfil() {
     bool saveSkipSecurity = DBS.SkipSecurity;
     bool saveSkipSecurityCollumns = DBS.SkipSecurityCollumns;
      // Security is switched off on the shared DBS during the query so IsSecurityOn reports false
      // for it; the finally block restores both flags even when the query throws.
      try {
        DBS.SkipSecurity = true;
        DBS.SkipSecurityCollumns = true;
        return DBS.QuerySelect("GFILTROPERFILSEG",
                               @"
        SELECT GFILTROPERFILSEG.CODCOLIGADA, GFILTROPERFILSEG.IDFILTROFILIAL,
               GFILTROPERFILSEG.IDFILTROCCUSTO
        FROM GFILTROPERFILSEG (NOLOCK), GUSRPERFIL (NOLOCK)
        WHERE GFILTROPERFILSEG.CODCOLIGADA  = GUSRPERFIL.CODCOLIGADA
          AND GFILTROPERFILSEG.CODSISTEMA = GUSRPERFIL.CODSISTEMA
          AND GFILTROPERFILSEG.CODPERFIL = GUSRPERFIL.CODPERFIL
          AND GUSRPERFIL.CODUSUARIO = :CODUSUARIO
          AND GUSRPERFIL.CODSISTEMA = :CODSISTEMA
        GROUP BY GFILTROPERFILSEG.CODCOLIGADA, GFILTROPERFILSEG.IDFILTROFILIAL,
                 GFILTROPERFILSEG.IDFILTROCCUSTO",
                               CodUsuario, CodSistema);
      }
      finally {
        DBS.SkipSecurity = saveSkipSecurity;
        DBS.SkipSecurityCollumns = saveSkipSecurityCollumns;
      }
    }

    private DataTable GetFilterTableDicFilial(string tables) {
      return GetFilterTableDic("CODFILIAL", tables);
    }

    private DataTable GetFilterTableDicCCusto(string tables) {
      return GetFilterTableDic("CODCCUSTO", tables);
    }

    /// <summary>
    /// Reads the data dictionary rows for the given tables whose security column matches columnName
    /// and that name a company column, with security switched off and restored as in
    /// GetFiltroSegPerfil.
    /// </summary>
    private DataTable GetFilterTableDic(string columnName, string tables) {
      bool saveSkipSecurity = DBS.SkipSecurity;
      bool saveSkipSecurityCollumns = DBS.SkipSecurityCollumns;
      DataTable dt = null;
      try {
        DBS.SkipSecurity = true;
        DBS.SkipSecurityCollumns = true;
        // The tables argument is the quoted IN list built by GetInValues; columnName is one of the
        // two fixed names CODFILIAL or CODCCUSTO.
        dt = DBS.QuerySelect("GDICSEC",
                             string.Format(@"
          SELECT TABELA, COLUNA, SECCOLNAME, SECCOLIGADACOLUMN
          FROM GDIC (NOLOCK)
          WHERE TABELA IN ({0})
            AND SECCOLNAME = '{1}'
            AND SECCOLIGADACOLUMN IS NOT NULL", tables, columnName));
      }
      finally {
        DBS.SkipSecurity = saveSkipSecurity;
        DBS.SkipSecurityCollumns = saveSkipSecurityCollumns;
      }
      return dt;
    }

    /// <summary>
    /// Retorna string de multiplos valores, separados por virgula, envolvidos em apostrofes.
    /// </summary>
    private string GetInValues(string[] values) {
      // Each item gets a leading ", " and the first two characters are cut off afterwards; an
      // empty array gives an empty string.
      string ret = string.Empty;
      foreach(string item in values)
        ret += ", " + string.Format("'{0}'", item == null ? null : item.Replace("'", "''"));
      if(!string.IsNullOrEmpty(ret)) 
        ret = ret.Substring(2);
      return ret;
    }

    private string GetSQLText(DataTable table) {
      if(table.ExtendedProperties.Contains(_SQL))
        return Convert.ToString(table.ExtendedProperties[_SQL]);
      else
        return null;
    }

    /// <summary>
    /// Only releases references held by the instance; the DBS object is not disposed here.
    /// </summary>
    public void Dispose() {
      DBS = null;
      _sqlFilter = null;
      _dataSetFilter = null;
    }
  }
}
