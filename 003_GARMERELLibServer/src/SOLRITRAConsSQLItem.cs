using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.SmartX.Intf;
using System.Linq;
using GARMEREL.Lib.Server.SqlProceduresTreatment;

namespace GARMEREL.Lib.Server
{
  public class SOLRITRAConsSQLItem
  {
    /// <summary>
    /// Armazena os parâmetros após uma chamada do método GetParameters
    /// </summary>
    private DataTable Parameters;
    /// <summary>
    /// Informações no formato Raw de uma consulta SQL ordenadas por coligada. A informação será na seguinte ordem: GConsSql, GConsSqlCampos, 
    /// GConsSqlStoredProcs, GConsSqlParams
    /// </summary>
    private DataSet RawInformation;
    /// <summary>
    /// Armazena os parâmetros das stored procedures BeforeExecuteQuery após uma chamada do método GetStoredProceduresBefore
    /// </summary>
    private Dictionary<StoredProcedures, ParameterItem[]> StoredProceduresBefore;
    /// <summary>
    /// Armazena os parâmetros das stored procedures AfterExecuteQuery após uma chamada do método GetStoredProceduresAfter
    /// </summary>
    private Dictionary<StoredProcedures, ParameterItem[]> StoredProceduresAfter;
    public DateTime LastModification;
    public bool SkipSecurity;
    public bool SkipSegColunas;
    public int CodColigada;
    public string CodSistema;
    public string CodSentenca;
    public string Sentenca;
    public string Titulo;
    public string ConnectionString;
    public Type SecurityProviderType;
    private Dictionary<string, string> Campos;

    internal SOLRITRAConsSQLItem()
    {
      this.CodColigada = 0;
      this.CodSistema = String.Empty;
      this.CodSentenca = String.Empty;
    }

    private SOLRITRAConsSQLItem(IDbServices dbs, int codColigada, string codSistema, string codSentenca, bool searchColigadaGlobal)
    {
      if (!IsValidQuery(dbs, codColigada, codSistema, codSentenca))
        return;

      this.CodColigada = codColigada;
      this.CodSistema = codSistema;
      this.CodSentenca = codSentenca.Trim();
      this.GetSentencaSQLInformation(dbs, searchColigadaGlobal);
    }

    private static bool IsValidQuery(IDbServices dbs, int codColigada, string codSistema, string codSentenca)
    {
      return (dbs != null && codColigada != -1 && !String.IsNullOrEmpty(codSistema) && !String.IsNullOrEmpty(codSentenca));
    }

    /// <summary>
    /// Inicializa o dataset para a informação raw de uma consulta SQL ordenada por coligada com as tabelas: GConsSql, GConsSqlCampos, 
    /// GConsSqlStoredProcs, GConsSqlParams
    /// </summary>
    /// <returns>O dataset inicializado</returns>
    public DataSet InitializeRawInformationDataSet()
    {
      DataSet dataSetToFill = new DataSet("GConsSql");
      dataSetToFill.Tables.Add("GConsSql");
      dataSetToFill.Tables.Add("GConsSqlCampos");
      dataSetToFill.Tables.Add("GConsSqlStoredProcs");
      dataSetToFill.Tables.Add("GConsSqlParams");
      return dataSetToFill;
    }

    /// <summary>
    /// Busca a informação raw de uma consulta SQL ordenada por coligada. A informação será na seguinte ordem: GConsSql, GConsSqlCampos, 
    /// GConsSqlStoredProcs, GConsSqlParams.
    /// </summary>
    /// <param name="dbs">O IDbServices correto.</param>
    /// <param name="dataSetToFill">O DataSet para preencher, opcional, se estiver vazio, será inicializado utilizando InitializeRawInformationDataSet</param>
    /// <returns>O dataset com a informação utilizada</returns>
    public DataSet GetRawInformation(IDbServices dbs, DataSet dataSetToFill = null)
    {
      return this.GetRawInformation(dbs, false, dataSetToFill);
    }

    /// <summary>
    ///    Busca a informação raw de uma consulta SQL ordenada por coligada. A informação será na seguinte ordem: GConsSql, GConsSqlCampos, 
    ///    GConsSqlStoredProcs, GConsSqlParams
    /// </summary>
    /// <param name="dbs">O IDbServices correto.</param>
    /// <param name="searchColigadaGlobal">Parâmetro que dita se a busca será efetuada na coligada global (0)</param>
    /// <param name="dataSetToFill">O DataSet para preencher, opcional, se estiver vazio, será inicializado utilizando InitializeRawInformationDataSet</param>
    /// <returns>O dataset com a informação utilizada</returns>
    public DataSet GetRawInformation(IDbServices dbs, bool searchColigadaGlobal, DataSet dataSetToFill = null)
    {
      if (dataSetToFill == null)
        dataSetToFill = InitializeRawInformationDataSet();

      if (this.RawInformation != null)
      {
        try
        {
          dataSetToFill.Merge(this.RawInformation);
          return this.RawInformation;
        }
        catch
        { }
      }

      bool skipParser = dbs.SkipParser;
      dbs.SkipParser = true;
      try
      {
        this.GetRawConsSQLInformation(dbs, dataSetToFill, searchColigadaGlobal);
        this.GetRawConsSQLCamposInformation(dbs, dataSetToFill, searchColigadaGlobal);
        this.GetRawConsSQLStoredProcsInformation(dbs, dataSetToFill, searchColigadaGlobal);
        this.GetRawConsSQLParamsInformation(dbs, dataSetToFill, searchColigadaGlobal);
      }
      finally
      {
        dbs.SkipParser = skipParser;
      }

      this.RawInformation = dataSetToFill;
      return dataSetToFill;
    }

    private void GetRawConsSQLStoredProcsInformation(IDbServices dbs, DataSet dataSetToFill, bool searchColigadaGlobal)
    {
      string clause = $@"SELECT C.CODCOLIGADA, C.APLICACAO, C.CODSENTENCA, C.NOME, C.TIPO, C.ORDEM 
          FROM GCONSSQLSTOREDPROCS C (NOLOCK) 
          WHERE {GetAffiliateFilter(searchColigadaGlobal)} AND C.APLICACAO = :APLICACAO
            AND C.CODSENTENCA = :CODSENTENCA
          ORDER BY C.CODCOLIGADA DESC";
        dbs.QueryFill(dataSetToFill, "GConsSqlStoredProcs", clause, this.CodColigada, this.CodSistema, this.CodSentenca);
    }

    private void GetRawConsSQLCamposInformation(IDbServices dbs, DataSet dataSetToFill, bool searchColigadaGlobal)
    {
      string clause = $@"SELECT C.CODCOLIGADA, C.APLICACAO, C.CODSENTENCA, C.COLUNA, C.DESCRICAO, C.TIPO
          FROM GCONSSQLCAMPOS C (NOLOCK)
               WHERE {GetAffiliateFilter(searchColigadaGlobal)} AND C.APLICACAO = :APLICACAO
                 AND C.CODSENTENCA = :CODSENTENCA
               ORDER BY C.CODCOLIGADA DESC";
      dbs.QueryFill(dataSetToFill, "GConsSqlCampos", clause, this.CodColigada, this.CodSistema, this.CodSentenca);
    }

    private void GetRawConsSQLParamsInformation(IDbServices dbs, DataSet dataSetToFill, bool searchColigadaGlobal)
    {
      string clause = $@"SELECT C.CODCOLIGADA, C.APLICACAO, C.CODSENTENCA, C.NOME, C.DESCRICAO, C.TIPO
          FROM GCONSSQLPARAMETROS C (NOLOCK)
               WHERE {GetAffiliateFilter(searchColigadaGlobal)} AND C.APLICACAO = :APLICACAO
                 AND C.CODSENTENCA = :CODSENTENCA
               ORDER BY C.CODCOLIGADA DESC";
      dbs.QueryFill(dataSetToFill, "GConsSqlParams", clause, this.CodColigada, this.CodSistema, this.CodSentenca);
    }

    private void GetRawConsSQLInformation(IDbServices dbs, DataSet dataSetToFill, bool searchColigadaGlobal)
    {
      string clause = $@"SELECT C.CODCOLIGADA, C.APLICACAO, C.CODSENTENCA, C.TITULO, C.SENTENCA, C.TAMANHO,
                 C.DISPONIVEL, C.IDGRUPO, C.NIVEL, C.DTULTALTERACAO, C.USRULTALTERACAO, 
                 C.DISPONIVELFILTRO, C.DISPONIVELRELATORIO, C.DISPONIVELVISAO, C.IDDBCONNECTION,
                 C.PODEALTERAR, C.PODEEXCLUIR, C.DISPONIVELMENU, C.GUID, C.SEMSEGESTENDIDA, C.SEMSEGCOLUNAS, 
                 C.VERSAO, C.CONTROLE
          FROM GCONSSQL C (NOLOCK)
               WHERE {GetAffiliateFilter(searchColigadaGlobal)} AND C.APLICACAO = :APLICACAO
                 AND C.CODSENTENCA = :CODSENTENCA
               ORDER BY C.CODCOLIGADA DESC";
      dbs.QueryFill(dataSetToFill, "GConsSql", clause, this.CodColigada, this.CodSistema, this.CodSentenca);
    }

    private static string GetAffiliateFilter(bool searchColigadaGlobal)
    {
      return searchColigadaGlobal ? $" (C.CODCOLIGADA = :CODCOLIGADA OR C.CODCOLIGADA = 0) " : " (C.CODCOLIGADA = :CODCOLIGADA) ";
    }

    /// <summary>
    ///    Retorna os parâmetros das stored procedures BeforeExecuteQuery. Se ainda não tiver sido solicitado em uma vez anterior, os parâmetros
    ///    serão buscados também.
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <returns>O dictionary com as stored procedures e a lista de seus parâmetros</returns>
    public Dictionary<StoredProcedures, ParameterItem[]> GetStoredProceduresBefore(IDbServices dbs)
    {
      this.GetStoredProcedures(dbs);
      return this.StoredProceduresBefore;
    }

    /// <summary>
    ///    Retorna os parâmetros das stored procedures AfterExecuteQuery. Se ainda não tiver sido solicitado em uma vez anterior, os parâmetros
    ///    serão buscados também.
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <returns>O dictionary com as stored procedures e a lista de seus parâmetros</returns>
    public Dictionary<StoredProcedures, ParameterItem[]> GetStoredProceduresAfter(IDbServices dbs)
    {
      this.GetStoredProcedures(dbs);
      return this.StoredProceduresAfter;
    }

    /// <summary>
    ///    Retorna se alguma stored procedure tem parâmetros
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <returns>true se houver parâmetros em alguma stored procedure, false se não.</returns>
    public bool HasStoredProcedureWithParameter(IDbServices dbs)
    {
      this.GetStoredProcedures(dbs);
      foreach (KeyValuePair<StoredProcedures, ParameterItem[]> storedProcedure in this.StoredProceduresBefore)
      {
        if (storedProcedure.Value.Any())
          return true;
      }

      foreach (KeyValuePair<StoredProcedures, ParameterItem[]> storedProcedure in this.StoredProceduresAfter)
      {
        if (storedProcedure.Value.Any())
          return true;
      }

      return false;
    }

    /// <summary>
    ///    Retorna se é uma fórmula o parâmetro da consulta SQL.
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <returns>true se for um parâmetro do tipo fórmula, false se não.</returns>
    public bool HasFormulaParameter(IDbServices dbs)
    {
      using (SOLRITRAConsSQLModule consSQLModule = CreateModule<SOLRITRAConsSQLModule>(dbs))
      {
        DataTable tableParams = this.GetParameters(dbs, true);
        bool hasFormulaParameter = tableParams.Rows.Cast<DataRow>().Any(p => consSQLModule.IsParameterFormula(p["NOME"].ToString()));
        return hasFormulaParameter;
      }
    }

    /// <summary>
    ///   Busca parâmetros das stored procedures associadas a consulta SQL.
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    private void GetStoredProcedures(IDbServices dbs)
    {
      bool hasCustomProvider = !String.IsNullOrEmpty(this.ConnectionString);
      this.StoredProceduresBefore = new Dictionary<StoredProcedures, ParameterItem[]>();
      this.StoredProceduresAfter = new Dictionary<StoredProcedures, ParameterItem[]>();
      IList<StoredProcedures> storedProcedures = StoredProcedures.GetStoredProcedures(dbs, this.CodColigada, this.CodSistema, this.CodSentenca);
      IDbServices customDbs = hasCustomProvider ? SOLRITRAConsSQLModule.GetCustomDBSFromConnectionString(dbs, this.ConnectionString, true) : dbs;
      try
      {
        foreach (StoredProcedures stp in storedProcedures)
        {
          ParameterItem[] parameters = stp.GetParameters(customDbs);
          switch (stp.Tipo)
          {
            case StoredProceduresType.BeforeExecuteQuery:
              this.StoredProceduresBefore[stp] = parameters;
              break;

            case StoredProceduresType.AfterExecuteQuery:
              this.StoredProceduresAfter[stp] = parameters;
              break;
          }
        }
      }
      finally
      {
        if (customDbs != null && hasCustomProvider)
          customDbs.Dispose();
      }
    }

    /// <summary>
    /// Busca os parâmetros da consulta SQL e armazena em uma cache (instance). Se for chamada novamente, retorna a cache.
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <param name="getParasTypeFromDB">Parâmetro que dita se os parâmetros terão o tipo determinado pelo banco de dados</param>
    /// <returns>O DataTable com os parâmetros da consulta SQL</returns>
    public DataTable GetParameters(IDbServices dbs, bool getParasTypeFromDB = true)
    {
      if (this.Parameters == null)
        this.Parameters = SOLRITRAConsSQLItem.GetSQLParameters(dbs, this.Sentenca, getParasTypeFromDB);

      return this.Parameters;
    }

    /// <summary>
    /// Utiliza o Parser para pegar os parâmetros da consulta SQL e cria um DataTable para tal. Após isso, utiliza GetParamsType em SOLRITRAConsSQLModule 
    /// para determinar os tipos.
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <param name="sentenca">A sentença SQL, qualquer sentença sem parâmetros funciona instantaneamente.</param>
    /// <param name="getParasTypeFromDB">Parâmetro que dita se os parâmetros terão o tipo determinado pelo banco de dados</param>
    /// <returns>O DataTable com os parâmetros da consulta SQL</returns>
    public static DataTable GetSQLParameters(IDbServices dbs, string sentenca, bool getParasTypeFromDB = true)
    {
      string commandText;
      ArrayList arrParameters;

      DataTable tableParams = new DataTable("tParams");
      tableParams.Columns.Add("Nome", typeof(string));
      tableParams.Columns.Add("Valor", typeof(Object));
      tableParams.Columns.Add("Tipo", typeof(Type));
      tableParams.Columns.Add("TipoDesc", typeof(String));

      SQLParser.Parse(sentenca, out commandText, out arrParameters, dbs.ProviderType);

      for (int j = 0; j < arrParameters.Count; j++)
      {
        if (arrParameters[j].ToString().Substring(0, 1) == "@")
          arrParameters[j] = arrParameters[j].ToString().Substring(1);
        DataRow tableRow = tableParams.NewRow();
        tableRow["Nome"] = arrParameters[j];
        tableParams.Rows.Add(tableRow);
      }

      SOLRITRAConsSQLModule consSQLModule = CreateModule<SOLRITRAConsSQLModule>(dbs);
      consSQLModule.GetParamsType(sentenca, ref tableParams, getParasTypeFromDB);

      return tableParams;
    }

    protected static T CreateModule<T>(IDbServices dbs) where T : SOLRITRAModule
    {
      T module = !SOLRITRABrokerContainer.IsInterceptionEnabled ? Activator.CreateInstance<T>() : SOLRITRABrokerContainer.CreateObject<T>();
      module = !SOLRITRALogConfig.ServerConfigurationExists ? module : SOLRITRAInterceptorTypedFactory.CreateClassProxy<T>(module, new SOLRITRABasicServerInterceptor());
      module.DBS = dbs;
      return module;
    }

    #region Factory Methods
    /// <summary>
    ///    Retorna uma instância vazia de SOLRITRAConsSQLItem
    /// </summary>
    /// <returns>Uma instância vazia de SOLRITRAConsSQLItem</returns>
    public static SOLRITRAConsSQLItem Get()
    {
      return new SOLRITRAConsSQLItem();
    }

    /// <summary>
    ///   Busca os parâmetros da consulta SQL na coligada apropriada (apenas a coligada fornecida).
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <param name="codColigada">Código da coligada que a consulta SQL pertece</param>
    /// <param name="codSistema">Código do sistema da consulta SQL</param>
    /// <param name="codSentenca">Código da sentença da consulta SQL</param>
    /// <returns>Uma instância de SOLRITRAConsSQLItem preenchido com os novos dados da consulta SQL</returns>
    public static SOLRITRAConsSQLItem Get(IDbServices dbs, int codColigada, string codSistema, string codSentenca)
    {
      return Get(dbs, codColigada, codSistema, codSentenca, false);
    }

    /// <summary>
    ///   Busca os parâmetros da consulta SQL na coligada apropriada (a coligada fornecida).
    /// </summary>
    /// <param name="dbs">O IDbServices com as informações da consulta SQL.</param>
    /// <param name="codColigada">Código da coligada que a consulta SQL pertece</param>
    /// <param name="codSistema">Código do sistema da consulta SQL</param>
    /// <param name="codSentenca">Código da sentença da consulta SQL</param>
    /// <param name="searchColigadaGlobal">Parâmetro que dita se a busca será efetuada na coligada global (0)</param>
    /// <returns>Uma instância de SOLRITRAConsSQLItem preenchido com os novos dados da consulta SQL</returns>
    public static SOLRITRAConsSQLItem Get(IDbServices dbs, int codColigada, string codSistema, string codSentenca, bool searchColigadaGlobal)
    {
      if (!IsValidQuery(dbs, codColigada, codSistema, codSentenca))
        return new SOLRITRAConsSQLItem();

      string key = GetKey(codColigada, codSistema, codSentenca);

      SOLRITRAConsSQLItem consSQLItem = consSQLItemCache.Get<SOLRITRAConsSQLItem>(key);
      if (consSQLItem == null & searchColigadaGlobal)
      {
        key = GetKey(0, codSistema, codSentenca);
        consSQLItem = consSQLItemCache.Get<SOLRITRAConsSQLItem>(key);
      }

      if (consSQLItem != null && consSQLItem.Sentenca != null)
      {
        if (IsRecentlyModified(dbs, consSQLItem, searchColigadaGlobal))
          consSQLItem = null;
      }

      if (consSQLItem == null || consSQLItem.Sentenca == null )
      {
          consSQLItem = new SOLRITRAConsSQLItem(dbs, codColigada, codSistema, codSentenca, searchColigadaGlobal);
          
          // Se a coligada for zero (global) e resultado encontrado, devemos atualizar a chave. 
          // Se não, outros poderão tentar matcher diretamente sem passar pela busca desnecessária do global também.
          if (searchColigadaGlobal)
              key = GetKey(consSQLItem.CodColigada, codSistema, codSentenca);
          consSQLItemCache.Put<SOLRITRAConsSQLItem>(key, consSQLItem);
      }

      if (consSQLItem == null)
          return new SOLRITRAConsSQLItem();

      dbs.SkipSecurity = consSQLItem.SkipSecurity;

      return consSQLItem;
    }

    private static bool IsRecentlyModified(IDbServices dbs, SOLRITRAConsSQLItem consSQLItem, bool searchColigadaGlobal)
    {
      string clause = $@"SELECT C.RECMODIFIEDON 
                     FROM GCONSSQL C (NOLOCK) 
                     WHERE {GetAffiliateFilter(searchColigadaGlobal)} AND C.APLICACAO = :APLICACAO
                       AND C.CODSENTENCA = :SENTENCA
                     ORDER BY C.CODCOLIGADA DESC";
      DateTime codModifiedDate = (DateTime)dbs.QueryValue(DateTime.Now, clause, consSQLItem.CodColigada, consSQLItem.CodSistema, consSQLItem.CodSentenca);
      return codModifiedDate > consSQLItem.LastModification;
    }


    #endregion

    #region Extracted: GetConnStrFromDataTable

    internal static string GetConnStrFromDataTable(IDbServices dbs, DataTable gDbConnection, out Type securityProviderType)
    {
      securityProviderType = typeof(SOLRITRASecurityUtilsMod);
      if (gDbConnection.Rows.Count <= 0)
        return null;

      int securityProviderId = SOLRITRAConvert.ToInt32(gDbConnection.Rows[0]["SECURITYPROVIDER"]);
      if (securityProviderId > 1)
      {
        DataRow row = dbs.QuerySelect("GSECPROVIDER", @"SELECT  ASSEMBLYFONTE, CLASSEFONTE
              FROM    GSECPROVIDER (NOLOCK)
              WHERE   GSECPROVIDER.ID = :1", securityProviderId).Rows[0];
        securityProviderType = SOLRITRABroker.CreateClientType(row["CLASSEFONTE"].ToString(), row["ASSEMBLYFONTE"].ToString());
      }

      var dataProvider = Convert.ToString(gDbConnection.Rows[0]["DATAPROVIDER"]);
      var encriptedConnectionString = Convert.ToString(gDbConnection.Rows[0]["CONNECTIONSTRING"]);

      var crypto = new Criptografia.SOLRITRACriptografia();

      var connectionString = crypto.GetDecryptedConnectionString(encriptedConnectionString);
      
      bool hasValidConnectionString = !String.IsNullOrEmpty(dataProvider) && !String.IsNullOrEmpty(connectionString);

      if (!hasValidConnectionString)
        return null;

      return dataProvider + Environment.NewLine + connectionString;
    }
    #endregion

    internal void GetSentencaSQLInformation(IDbServices dbs, bool searchColigadaGlobal)
    {
      string clause = $@"
        SELECT
        C.CODCOLIGADA, 
        C.APLICACAO, 
        C.CODSENTENCA, 
        C.TITULO, 
        C.SENTENCA, 
        C.TAMANHO,
        C.DISPONIVEL, 
        C.IDGRUPO, 
        C.NIVEL, 
        C.DTULTALTERACAO, 
        C.USRULTALTERACAO, 
        C.DISPONIVELFILTRO, 
        C.DISPONIVELRELATORIO, 
        C.DISPONIVELVISAO, 
        C.IDDBCONNECTION,
        C.PODEALTERAR, 
        C.PODEEXCLUIR, 
        C.DISPONIVELMENU, 
        C.GUID, 
        C.SEMSEGESTENDIDA, 
        C.SEMSEGCOLUNAS, 
        C.VERSAO, 
        C.CONTROLE,
        C.RECMODIFIEDON, 
        D.SECURITYPROVIDER, 
        D.DATAPROVIDER, 
        D.CONNECTIONSTRING
            FROM 
        GCONSSQL C (NOLOCK)
            LEFT JOIN 
        GDBCONNECTION D (NOLOCK) ON C.IDDBCONNECTION = D.ID
            WHERE ";
      if (dbs.IsSqlServer)
      {

        string clause2 = clause + "0=1";
        dbs.GetSchema(clause2);
      }
      
      clause = clause + $"{GetAffiliateFilter(searchColigadaGlobal)}AND C.APLICACAO = :APLICACAO\r\n          AND C.CODSENTENCA = :SENTENCA\r\n          ORDER BY C.CODCOLIGADA DESC";
      
      DataTable GConsSql = dbs.QuerySelect("GConsSql", clause, this.CodColigada, this.CodSistema, this.CodSentenca);
      bool gConsSqlHasRows = GConsSql != null && GConsSql.Rows.Count > 0;

      if (gConsSqlHasRows)
      {
        this.Sentenca = Convert.ToString(GConsSql.Rows[0]["SENTENCA"]);
        this.Titulo = Convert.ToString(GConsSql.Rows[0]["TITULO"]);
        this.LastModification = SOLRITRAConvert.ToDateTime(GConsSql.Rows[0]["RECMODIFIEDON"], DateTime.Now);
        this.ConnectionString = GetConnStrFromDataTable(dbs, GConsSql, out this.SecurityProviderType);
        this.SkipSecurity = SOLRITRAConvert.ToBoolean(GConsSql.Rows[0]["SEMSEGESTENDIDA"], false);
        this.SkipSegColunas = SOLRITRAConvert.ToBoolean(GConsSql.Rows[0]["SEMSEGCOLUNAS"], false);
        
        if (searchColigadaGlobal)
          this.CodColigada = Convert.ToInt32(GConsSql.Rows[0]["CODCOLIGADA"]);
      }
    }

    public Dictionary<string, string> GetCampos(IDbServices dbs)
    {
      if (this.Campos == null)
        this.GetCaptions(dbs);
      return this.Campos;
    }

    private void GetCaptions(IDbServices dbs)
    {
      Dictionary<string, string> captions = new Dictionary<string, string>();
      DataTable TableGConsSqlCampos = dbs.QuerySelect("GConsSqlCampos", @"SELECT 
          CODCOLIGADA, 
          APLICACAO, 
          CODSENTENCA, 
          COLUNA, 
          DESCRICAO
        FROM 
          GCONSSQLCAMPOS 
        WHERE 
          CODCOLIGADA = :1 
          AND APLICACAO = :2 
  AND CODSENTENCA = :3", this.CodColigada, this.CodSistema, this.CodSentenca);

      TableGConsSqlCampos.PrimaryKey = new DataColumn[] { TableGConsSqlCampos.Columns["CODCOLIGADA"],
                                                    TableGConsSqlCampos.Columns["APLICACAO"],
                                                    TableGConsSqlCampos.Columns["CODSENTENCA"],
                                                    TableGConsSqlCampos.Columns["COLUNA"]
                                                  };
      String caption = String.Empty;
      String coluna = String.Empty;

      foreach (DataRow row in TableGConsSqlCampos.Rows)
      {
        caption = Convert.ToString(row["DESCRICAO"]);
        coluna = Convert.ToString(row["COLUNA"]);
        captions[coluna] = caption;
      }
      this.Campos = captions;
    }

    private static readonly IRMSCacheService consSQLItemCache = CacheService.CreateLimitedSizeCache(typeof(SOLRITRAConsSQLItem), "consSQLItemCache", 1000,
                                                               CacheIsolation.IsolatedByDataBaseUser, true);

    internal static string GetKey(int codColigada, string codSistema, string codSentenca)
    {
      return (codColigada.ToString() + codSistema + codSentenca);
    }

    internal DataTable ApplyCaptions(IDbServices dbs, DataTable table)
    {
      foreach (DataColumn column in table.Columns)
      {
        if (this.GetCampos(dbs).ContainsKey(column.ColumnName))
          DataProps.SetProps(column, ColProps.Caption, Campos[column.ColumnName]);
      }
      return table;
    }
  }
}
