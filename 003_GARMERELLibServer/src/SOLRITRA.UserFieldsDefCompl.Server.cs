/*
 * Reads and saves the definitions of user-added columns kept in GDEFCOMPL, and turns each newly
 * added definition into a real column on its target table. Each read fills GDEFCOMPL through
 * DBS.QueryFill and then passes the table to SOLRITRAUserFieldsSchema.LoadUserFieldsDefs for the
 * target table; the lookup reads then drop rows whose TIPO differs from ownerData. Saving runs
 * CreateColumn (ALTER TABLE) for added rows before GDEFCOMPL itself is written. It also keeps
 * GDIC, GCAMPOS and GDICDATAPROTECTION in step. The column-list and schema caches held by
 * SOLRITRAUserFieldsUtils, SOLRITRAUserFieldsSchema and DBS are cleared or updated around each DDL
 * step. DDL text is built separately for SQL Server, Oracle and MySQL.
 */
using System;
using System.Data;
using GARMEREL.Lib.Data;
using System.Windows.Forms;

namespace GARMEREL.Lib.Server
{
  [SOLRITRAServerInfo("", "")]
  [SOLRITRAServerSecurityInfo(typeof(Properties.Resources), "SLibCaptionActionCamposComplementares", "G", 0)]
  public class SOLRITRAUserFieldsDefComplServer : SOLRITRADataServer, IRMSUserFieldsDefComplServer
  {
    /// <summary>
    /// Public entry point: it calls InitServer before touching DBS, which the Do* overrides do not
    /// do. It then asks a SOLRITRAUserFieldsUtils bound to this DBS for the table's column list,
    /// the same list CreateColumn and DoSaveRecord put into their SELECT text.
    /// </summary>
    public string GetColumnsOfTable(string tableName)
    {
      InitServer();
      var utils = new SOLRITRAUserFieldsUtils
      {
        DBS = DBS
      };
      return utils.GetColumnsOfTable(tableName);
    }
    protected override void DoGetDataSet(out DataSet dataSet)
    {
      dataSet = new SOLRITRAUserFieldsDataSet();
    }

    /// <summary>
    /// Fills GDEFCOMPL joined with GDIC, so each definition carries its data-protection flags
    /// (ANONIMIZAVEL, PESSOAL, SENSIVEL). The definitions are then completed through
    /// SOLRITRAUserFieldsSchema for the table named in the filter.
    /// </summary>
    protected override void DoReadView(DataSet dataSet, object[] filter, object ownerData)
    {
      // The fourth filter entry is taken as the target table name.
      string tabDados = Convert.ToString(filter[3]);
      // True only when the filter has at most four entries; any fifth entry switches it off,
      // whatever its value.
      bool realColumnNames = filter.Length > 4 ? false : true;

      DBS.QueryFill(dataSet, "GDEFCOMPL",
        @"SELECT CODCOLIGADA, APLICACAO, TABDADOS, NOMECOLUNA, GDEFCOMPL.DESCRICAO, CODTABDINAM, CODFORMULA, VALORDEFAULT, CODCOLTABDINAM,
               APLICTABDINAM, ORDEM, QUEBRALINHA, PESQTABDINAMPORCOD, CODCOLFORMULA, CODAPLICFORMULA, 
               TIPOTEXTO, MASCARA, FORMATO, GDIC.ANONIMIZAVEL, GDIC.PESSOAL, GDIC.SENSIVEL
        FROM GDEFCOMPL(NOLOCK)
        LEFT JOIN GDIC(NOLOCK) ON(
             GDEFCOMPL.TABDADOS = GDIC.TABELA
             AND GDEFCOMPL.NOMECOLUNA = GDIC.COLUNA  )
	      /*WHERE*/", 0, 0, filter);

      DataTable changed = dataSet.Tables["GDEFCOMPL"];

      // MASCARA and FORMATO are hidden but left editable, so they can still be set without being
      // shown as grid columns.
      DataProps.SetProps(changed, "MASCARA",
                       (ColProps.Caption, Properties.Resources.S_bucaptionMascara),
                       (ColProps.Visible, false),
                       (ColProps.ReadOnly, false)
      );

      DataProps.SetProps(changed, "FORMATO",
                         (ColProps.Caption, Properties.Resources.S_bucaptionFormato),
                         (ColProps.Visible, false),
                         (ColProps.ReadOnly, false)
      );

      SOLRITRAUserFieldsSchema schema = new SOLRITRAUserFieldsSchema(DBS);
      schema.LoadUserFieldsDefs(changed, tabDados, realColumnNames);
    }
    /// <summary>
    /// Same InitServer-then-DBS order as GetColumnsOfTable; this drops the cache held by DBS.
    /// </summary>
    public void ClearSchemaCache()
    {
      InitServer();
      DBS.ClearCache();
    }

    /// <summary>
    /// Two query shapes. With no ownerData, or ownerData equal to USECACHE in any letter case, it
    /// reads every definition of the key's company, application and table. Any other ownerData
    /// reads one named column instead. Both queries match the given company or company 0, so
    /// definitions stored with CODCOLIGADA 0 are shared by every company.
    /// </summary>
    protected override void DoReadRecord(DataSet dataSet, object[] primaryKey, object ownerData)
    {
      bool useCache = false;
      if (ownerData != null)
      {
        useCache = (ownerData.ToString().ToUpper() == SOLRITRAUserFieldsSchema.USECACHE);
      }
      if (ownerData == null || useCache)
      {
        DBS.QueryFill(dataSet, "GDEFCOMPL",

          @"SELECT CODCOLIGADA, APLICACAO, TABDADOS, NOMECOLUNA, DESCRICAO, CODTABDINAM, CODFORMULA, VALORDEFAULT, CODCOLTABDINAM, APLICTABDINAM, ORDEM, TIPOTEXTO, MASCARA, FORMATO FROM GDEFCOMPL (NOLOCK) WHERE (CODCOLIGADA = :CODCOLIGADA OR CODCOLIGADA = 0) AND APLICACAO = :APLICACAO AND TABDADOS = :TABDADOS ORDER BY ORDEM",
          primaryKey);
        // The third key entry is the table name; without it there is nothing to load schema
        // details for, and the filled rows are left as read.
        if (primaryKey != null && primaryKey[2] != null && !ReferenceEquals(primaryKey[2], DBNull.Value))
        {
          DataTable changed = dataSet.Tables["GDEFCOMPL"];
          string tabDados = Convert.ToString(primaryKey[2]);
          SOLRITRAUserFieldsSchema schema = new SOLRITRAUserFieldsSchema(DBS);
          // The key array is flattened to text and passed along with the cache flag.
          schema.LoadUserFieldsDefs(changed, tabDados, true, useCache, SOLRITRAUserFieldsSchema.ArrayObjectToString(primaryKey), dataSet);
        }
      }
      else
      {
        bool clearTableName = false;
        // When the key has no table, ownerData is written into the caller's key array as the table
        // name. The flag then tells LoadUserFieldsDefs about this substitution.
        if (primaryKey != null && (primaryKey[2] == null || ReferenceEquals(primaryKey[2], DBNull.Value)))
        {
          clearTableName = true;
          primaryKey[2] = ownerData;
        }

        DBS.QueryFill(dataSet, "GDEFCOMPL", @"SELECT CODCOLIGADA, APLICACAO, TABDADOS, NOMECOLUNA, DESCRICAO, CODTABDINAM, CODFORMULA, VALORDEFAULT, CODCOLTABDINAM, APLICTABDINAM, ORDEM,
                 QUEBRALINHA, PESQTABDINAMPORCOD, CODCOLFORMULA, CODAPLICFORMULA, TIPOTEXTO, MASCARA, FORMATO
            FROM GDEFCOMPL (NOLOCK)
            WHERE (CODCOLIGADA = :CODCOLIGADA OR CODCOLIGADA = 0) AND NOMECOLUNA = :NOMECOLUNA AND TABDADOS = :TABDADOS 
               AND APLICACAO = :APLICACAO ORDER BY ORDEM", primaryKey);
        DataTable changed = dataSet.Tables["GDEFCOMPL"];

        if (primaryKey != null)
        {
          // Joins the third and second key entries with a semicolon, e.g. table "T" and second
          // entry "C" give "T;C".
          string tabdadosColuna = Convert.ToString(primaryKey[2]) + ";" + Convert.ToString(primaryKey[1]);
          SOLRITRAUserFieldsSchema schema = new SOLRITRAUserFieldsSchema(DBS);
          schema.LoadUserFieldsDefs(changed, tabdadosColuna, clearTableName, false);
          // Marks the loaded rows unchanged, so any edits LoadUserFieldsDefs made to them are not
          // seen as pending changes.
          changed.AcceptChanges();
        }
      }
    }


    /// <summary>
    /// Adds the physical column described by an added GDEFCOMPL row. It refuses table names with
    /// characters other than letters, digits and '_', because the name is pasted into SQL text. It
    /// then checks for duplicates and applies the default value.
    /// </summary>
    private void CreateColumn(DataRow row)
    {
      string columnName = SOLRITRAConvert.ToString(row["NOMECOLUNA"]).ToUpper();
      string tabDados = SOLRITRAConvert.ToString(row["TABDADOS"]);
      if (!IsPlainIdentifier(tabDados))
        throw new SOLRITRAApplicationException("Nome de tabela inválido.");

      SOLRITRAUserFieldsUtils userFieldsUtils = this.CreateModule<SOLRITRAUserFieldsUtils>();
      userFieldsUtils.DBS = DBS;

      //obrigara o banco a desativar os campos complementares do cache
      string fieldToActivate = row.Table != null && row.Table.ExtendedProperties.ContainsKey("FieldToActivate")
        ? row.Table.ExtendedProperties["FieldToActivate"].ToString()
        : string.Empty;
      // Only when the table's FieldToActivate extended property names this column
      // (case-insensitive) are the table's cached column list and schema dropped, before the
      // column list is read below.
      bool iscolumnActiving = fieldToActivate.Equals(columnName, StringComparison.InvariantCultureIgnoreCase)
                              && !string.IsNullOrEmpty(fieldToActivate);
      if (iscolumnActiving)
      {
        userFieldsUtils.RemoveTableFromCache(tabDados);
        SOLRITRAUserFieldsSchema schema1 = new SOLRITRAUserFieldsSchema(DBS);
        schema1.ClearCache(tabDados);
      }

      string columnList = userFieldsUtils.GetColumnsOfTable(tabDados);
      int tipo = Convert.ToInt32(row["TIPO"]);
      using (DataSet data = new DataSet())
      {
        // WHERE 1 = 2 returns no rows, only the table's shape. An existing column of the same name
        // is an error only when ATIVO is blank. With ATIVO filled, the scan below finds the column
        // and returns without any DDL.
        DBS.QueryFill(data, "TESTE", string.Format("Select {0} From {1} (NOLOCK) Where 1 = 2 /*NOCACHE*/", columnList, tabDados));
        
        // Este trecho de código só pode ser válido caso a coluna esteja desativada na GDEFCOMPL.
        if (data.Tables["TESTE"].Columns.Contains(columnName) &&
            string.IsNullOrWhiteSpace(row["ATIVO"].ToString()))
          SOLRITRAException.Throw(string.Format(Properties.Resources.SLibDoubleColumnCompl,
            columnName));
      }

      // Stops at the first schema item that matches the new name. On Oracle, a type 4 (CLOB) field
      // is refused as soon as the scan meets an existing column wider than 255 before reaching a
      // match.
      SOLRITRASchemaSet result = DBS.GetSchema(String.Format(@"Select {0} From {1} (NOLOCK) Where 1 = 2 /*NOCACHE*/", columnList, tabDados));
      foreach (SOLRITRASchemaItem item in result)
      {
        if (item.ColumnName == columnName)
          return;
        if (DBS.DatabaseType == DatabaseType.Oracle)
          if (tipo == 4)
            if (item.ColumnSize > 255)
              throw new SOLRITRAApplicationException(Properties.Resources.SLibValidNaoPossivelMaisUmCampoTextoOracle);
      }

      // CheckFieldType maps TIPO to a column type and normalises the default; a blank default
      // comes back as DBNull.
      object valor = row["VALORDEFAULT"];
      string tipoCampo = string.Empty;
      (tipoCampo, valor) = CheckFieldType(tipo, valor, row["TAMANHO"],DBS.IsOracle);

      // Drops the DBS cache entry for the table before its shape changes.
      DBS.ClearCacheValue(Convert.ToString(row["TABDADOS"]));
      string aplicaDefault;
      string aplicaNotNull;
      // With no default, the column is added nullable with DEFAULT NULL. The method returns before
      // the NOT NULL / NULL two-step below.
      if (valor == DBNull.Value)
      {
        aplicaDefault = String.Format(@"ALTER TABLE {0} ADD {1} {2}
                                   DEFAULT NULL", tabDados, columnName, tipoCampo);

        DBS.QueryExec(aplicaDefault);
        userFieldsUtils.AddColumnsToTableInTheCache(new[] { columnName }, tabDados);
        // Este método de limpeza no ClearCache ajudar no teste do caso 11
        SOLRITRAUserFieldsSchema schema2 = new SOLRITRAUserFieldsSchema(DBS);
        schema2.ClearCache(tabDados);
        return;
      }

      // Adding with DEFAULT and NOT NULL fills existing rows with the default. The statement built
      // further down then makes the column nullable again while keeping the default.
      aplicaDefault = @"ALTER TABLE {0} ADD {1} {2} DEFAULT {3} NOT NULL";
      // Type 1 is a date. Only the day part is kept: SQL Server gets Convert(datetime2,
      // 'yyyy-MM-dd 00:00:00'), MySQL the same text as a literal, and other databases
      // to_date('yyyy-MM-dd', 'yyyy-mm-dd').
      if (tipo == 1)
      {
        if (DBS.IsSqlServer)
          aplicaDefault = String.Format(aplicaDefault, tabDados, columnName, tipoCampo,
            "Convert(datetime2, '" + Convert.ToDateTime(valor).ToString("yyyy-MM-dd 00:00:00") + "')");
        else if (DBS.DatabaseType == DatabaseType.MySql)
          // O MySQL não aceita função no DEFAULT: a data vai como literal
          aplicaDefault = String.Format(aplicaDefault, tabDados, columnName, tipoCampo,
            "'" + Convert.ToDateTime(valor).ToString("yyyy-MM-dd 00:00:00") + "'");
        else
          aplicaDefault = String.Format(aplicaDefault, tabDados, columnName, tipoCampo,
            "to_date('" + Convert.ToDateTime(valor).ToString("yyyy-MM-dd") + "', 'yyyy-mm-dd')");
      }

      else if (tipo == 2 || tipo == 3 || tipo == 5)
        aplicaDefault = String.Format(aplicaDefault, tabDados, columnName, tipoCampo, Convert.ToString(valor).Replace(',', '.'));
      else
        aplicaDefault = String.Format(aplicaDefault, tabDados, columnName, tipoCampo, "'" + Convert.ToString(valor).Replace("'", "''") + "'");
      if (DBS.IsSqlServer)
        aplicaNotNull = String.Format(@"ALTER TABLE {0} ALTER COLUMN {1} {2}
                                   NULL", tabDados, columnName, tipoCampo);
      else if (DBS.DatabaseType == DatabaseType.MySql)
        // No MySQL o MODIFY redefine a coluna inteira: repete o tipo e o default do ADD, sem o NOT NULL
        aplicaNotNull = System.Text.RegularExpressions.Regex.Replace(aplicaDefault, @"^(ALTER TABLE \S+) ADD (.*) NOT NULL$", "$1 MODIFY $2 NULL", System.Text.RegularExpressions.RegexOptions.Singleline);
      else
        aplicaNotNull = String.Format(@"ALTER TABLE {0} MODIFY {1} 
                                   NULL", tabDados, columnName);

      // Order matters: add the column, record it in the column cache and clear the schema cache,
      // then relax it to NULL.
      DBS.QueryExec(aplicaDefault);
      userFieldsUtils.AddColumnsToTableInTheCache(new[] { columnName }, tabDados);
      SOLRITRAUserFieldsSchema schema3 = new SOLRITRAUserFieldsSchema(DBS);
      schema3.ClearCache(tabDados);
      DBS.QueryExec(aplicaNotNull);
    }

    /// <summary>
    /// True only for non-empty names made of letters, digits and underscores; an empty or null name
    /// is rejected.
    /// </summary>
    private static bool IsPlainIdentifier(string name)
    {
      if (string.IsNullOrEmpty(name))
        return false;
      foreach (char c in name)
        if (!char.IsLetterOrDigit(c) && c != '_')
          return false;
      return true;
    }

    /// <summary>
    /// Returns the SQL column type for a TIPO code and the default converted to that type. Blank or
    /// whitespace defaults become DBNull first and stay DBNull.
    /// </summary>
    internal static (string, object) CheckFieldType(int tipo, object value, object tamanho, bool isOracle)
    {
      if (string.IsNullOrWhiteSpace(Convert.ToString(value)))
        value = DBNull.Value;

      string tipoCampo;
      switch (tipo)
      {
        case 1:
          if (value != DBNull.Value)
            value = Convert.ToDateTime(value);
          tipoCampo = isOracle ? "DATE" : "DATETIME2";
          break;
        case 2:
          // A parse failure leaves 0, so a non-blank default that does not parse becomes 0; e.g.
          // tipo 3 with "abc" gives ("INT", 0).
          decimal.TryParse(value?.ToString(), out var decimalValue);
          if (value != DBNull.Value)
            value = decimalValue;
          tipoCampo = isOracle ? "NUMBER(15,4)" : "RMDVALOR4";

          break;
        case 3:
          int.TryParse(value?.ToString(), out var intValue);
          if (value != DBNull.Value)
            value = intValue;
          tipoCampo = isOracle ? "NUMBER(10,0)" : "INT";

          break;
        case 4:
          tipoCampo = isOracle ? "CLOB" : "VARCHAR(MAX)";
          break;
        case 5:
          short.TryParse(value?.ToString(), out var shortValue);
          if (value != DBNull.Value)
            value = shortValue;
          // Types 5 and 6 use the same SQL type on every database.
          tipoCampo = "SMALLINT";

          break;
        case 6:
          tipoCampo = "CHAR(1)";
          break;
        case 7:
          tipoCampo = isOracle ? "NUMBER(15,1)" : "RMDVALOR1";
          break;
        case 8:
          tipoCampo = isOracle ? "NUMBER(15,2)" : "RMDVALOR2";
          break;
        case 9:
          tipoCampo = isOracle ? "NUMBER(15,3)" : "RMDVALOR3";
          break;
        // Any unlisted code becomes text sized by tamanho; e.g. tamanho 50 gives "VARCHAR(50)".
        default:
          tipoCampo = $"VARCHAR({tamanho})";
          break;
      }

      return (tipoCampo, value);
    }

    /// <summary>
    /// Creates physical columns for every added row first, then works only on the first row for the
    /// rest. The GDEFCOMPL rows themselves are written last, by QueryUpdate.
    /// </summary>
    protected override void DoSaveRecord(DataSet dataSet, out int rowsAffected, object ownerData)
    {
      foreach (DataRow row in dataSet.Tables[0].Rows)
      {
        if (row.RowState == DataRowState.Added)
          CreateColumn(row);
      }
      var utils = this.CreateModule<SOLRITRAUserFieldsUtils>();
      utils.DBS = DBS;

      // If the target table has no CODCOLIGADA column, the definition is stored with company 0,
      // which the reads match through their CODCOLIGADA = 0 alternative.
      if (dataSet.Tables[0].Rows[0].RowState == DataRowState.Added)
      {
        string tableName = dataSet.Tables[0].Rows[0]["TABDADOS"].ToString();
        DataTable test = DBS.QuerySelect("", $"SELECT {utils.GetColumnsOfTable(tableName)} FROM {tableName} WHERE 0 = 1");
        if (!test.Columns.Contains("CODCOLIGADA"))
          dataSet.Tables[0].Rows[0]["CODCOLIGADA"] = 0;
      }


      if (dataSet.Tables[0].Rows.Count == 1)
      {
        // The Added check has to come first, since an added row has no Original version to read
        // ATIVO from. An existing definition whose original ATIVO is false is left unsaved, with
        // zero rows affected.
        if (dataSet.Tables[0].Rows[0].RowState != DataRowState.Added &&
            !Convert.ToBoolean(dataSet.Tables[0].Rows[0]["ATIVO", DataRowVersion.Original]))
        {
          rowsAffected = 0;
          return;
        }

        if (!(dataSet.Tables[0].Rows[0].RowState == DataRowState.Deleted))
        {
          // When the field is tied to a dynamic table and has a default, that default must exist
          // as a CODCLIENTE in GCONSIST for the stored company, table and application.
          if (dataSet.Tables[0].Rows[0]["CODTABDINAM"] != System.DBNull.Value &&
              dataSet.Tables[0].Rows[0]["VALORDEFAULT"] != System.DBNull.Value)
          {
            if (!DBS.QueryFind(@"SELECT CODCOLIGADA, APLICACAO, CODTABELA, CODCLIENTE, CODINTERNO, DESCRICAO, PODEALTERAR 
                                FROM    GCONSIST (NOLOCK) WHERE CODCOLIGADA = :1 AND
                                        CODTABELA = :2 AND APLICACAO = :3 AND CODCLIENTE = :4", dataSet.Tables[0].Rows[0]["CODCOLTABDINAM"],
                dataSet.Tables[0].Rows[0]["CODTABDINAM"], dataSet.Tables[0].Rows[0]["APLICTABDINAM"],
                dataSet.Tables[0].Rows[0]["VALORDEFAULT"]))
              throw new SOLRITRAApplicationException("O valor default não existe na tabela dinâmica selecionada.");
          }
        }

        if (dataSet.Tables[0].Rows[0].RowState == DataRowState.Deleted)
        {
          // GDICDATAPROTECTION and GCAMPOS entries are removed only when the deleted row is the
          // sole GDEFCOMPL definition of that table and column. Definitions kept under another
          // company or application still need them.
          if (
            SOLRITRAConvert.ToInt32(
              DBS.QueryValue(1,
                "SELECT COUNT(1) FROM GDEFCOMPL (NOLOCK) WHERE TABDADOS = :1 AND NOMECOLUNA = :2",
                  dataSet.Tables[0].Rows[0]["TABDADOS", DataRowVersion.Original],
                  dataSet.Tables[0].Rows[0]["NOMECOLUNA", DataRowVersion.Original]), 1) == 1)
          {
            DBS.QueryExec("DELETE FROM GDICDATAPROTECTION WHERE TABELA = :1 AND COLUNA = :2",
              dataSet.Tables[0].Rows[0]["TABDADOS", DataRowVersion.Original],
              dataSet.Tables[0].Rows[0]["NOMECOLUNA", DataRowVersion.Original]);

            DBS.QueryExec("DELETE FROM GCAMPOS WHERE TABELA = :1 AND COLUNA = :2",
              dataSet.Tables[0].Rows[0]["TABDADOS", DataRowVersion.Original],
              dataSet.Tables[0].Rows[0]["NOMECOLUNA", DataRowVersion.Original]);
          }
        }
        else
        {
          string tabela;
          string coluna;
          if (dataSet.Tables[0].Rows[0].RowState == DataRowState.Added)
          {
            tabela = SOLRITRAConvert.ToString(dataSet.Tables[0].Rows[0]["TABDADOS"]);
            coluna = SOLRITRAConvert.ToString(dataSet.Tables[0].Rows[0]["NOMECOLUNA"]);
          }
          else
          {
            tabela = SOLRITRAConvert.ToString(dataSet.Tables[0].Rows[0]["TABDADOS", DataRowVersion.Original]);
            coluna = SOLRITRAConvert.ToString(dataSet.Tables[0].Rows[0]["NOMECOLUNA", DataRowVersion.Original]);
          }

          // A new definition without a GCAMPOS entry gets a GDIC row. Its APLICACOES is copied
          // from the table's GCAMPOS row whose COLUNA is '#'.
          if (dataSet.Tables[0].Rows[0].RowState == DataRowState.Added && !DBS.QueryFind(
                "SELECT 1 FROM GCAMPOS (NOLOCK) WHERE TABELA = :1 AND COLUNA = :2", tabela, coluna))
          {
            string aplicacoes =
              Convert.ToString(DBS.QueryValue("",
                "SELECT APLICACOES FROM GCAMPOS (NOLOCK) WHERE TABELA = :1 AND COLUNA = '#'",
                dataSet.Tables[0].Rows[0]["TABDADOS"]));

            DBS.QueryExec(
              "INSERT INTO GDIC (TABELA,COLUNA,DESCRICAO,RELATORIO,APLICACOES, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) VALUES (:1,:2,:3,1,:4, :RECCREATEDBY, $DATE, :RECMODIFIEDBY, $DATE)",
              dataSet.Tables[0].Rows[0]["TABDADOS"], dataSet.Tables[0].Rows[0]["NOMECOLUNA"],
              dataSet.Tables[0].Rows[0]["DESCRICAO"], aplicacoes, Context.CodUsuario, Context.CodUsuario);
          }
        }

        // An edit updates the GDIC description and, only when TAMANHO grew, widens the column as
        // VARCHAR; ValidateRowUpdated already rejects shrinking, and an equal size changes
        // nothing.
        if (dataSet.Tables[0].Rows[0].RowState == DataRowState.Modified)
        {
          var row = dataSet.Tables[0].Rows[0];
          string tabelaCampo = Convert.ToString(row["TABDADOS"]);
          string colunaCampo = Convert.ToString(row["NOMECOLUNA"]);
          DBS.QueryExec(string.Format(
              "UPDATE GDIC SET DESCRICAO = :1, RECMODIFIEDON = $DATE, RECMODIFIEDBY = :2 WHERE COLUNA = :3 AND TABELA = :4 "),
            row["DESCRICAO"].ToString(), Context.CodUsuario, colunaCampo,
            tabelaCampo);
          //Caso o cliente tente diminuir o tamanho do campo, não sofre processamento
          int tamValOld = SOLRITRAConvert.ToInt32(row["TAMANHO", DataRowVersion.Original]);
          int tamValNew = SOLRITRAConvert.ToInt32(row["TAMANHO"]);
          if (tamValNew > tamValOld)
          {
            if (DBS.IsOracle)
            {
              DBS.QueryExec(string.Format("ALTER TABLE {0} MODIFY {1} VARCHAR({2})", tabelaCampo, colunaCampo, tamValNew));
            }
            else if (DBS.DatabaseType == DatabaseType.MySql)
            {
              // No MySQL o MODIFY redefine a coluna inteira: repete o default do campo
              string valorDefault = string.IsNullOrWhiteSpace(Convert.ToString(row["VALORDEFAULT"])) ? "" : " DEFAULT '" + Convert.ToString(row["VALORDEFAULT"]).Replace("'", "''") + "'";
              DBS.QueryExec(string.Format("ALTER TABLE {0} MODIFY {1} VARCHAR({2}){3}", tabelaCampo, colunaCampo, tamValNew, valorDefault));
            }
            else
            {
              // Usado para qualquer outro banco que não seja Oracle
              DBS.QueryExec(string.Format("ALTER TABLE {0} ALTER COLUMN {1} VARCHAR({2})", tabelaCampo, colunaCampo, tamValNew));
            }
          }
        }
      }

      // Writes the pending GDEFCOMPL rows through DBS; its result becomes rowsAffected.
      rowsAffected = DBS.QueryUpdate(dataSet, "GDEFCOMPL");
    }

    /// <summary>
    /// Lookup list of definitions ordered by ORDEM. When ownerData is given, the schema details are
    /// loaded for the first row's table only, so all rows are treated as that table's. Rows whose
    /// TIPO text differs from ownerData's text are removed.
    /// </summary>
    protected override void DoReadLookupView(DataSet dataSet, object[] filter, object ownerData)
    {
      DBS.QueryFill(dataSet, "GDEFCOMPL",
        "SELECT CODCOLIGADA, APLICACAO, TABDADOS, NOMECOLUNA, DESCRICAO FROM GDEFCOMPL (NOLOCK) /*where*/ ORDER BY ORDEM", 0, 0, filter);

      DataTable changed = dataSet.Tables[0];

      if ((changed.Rows.Count > 0) && (ownerData != null))
      {
        SOLRITRAUserFieldsSchema schema = new SOLRITRAUserFieldsSchema(DBS);
        schema.LoadUserFieldsDefs(changed, Convert.ToString(changed.Rows[0]["TABDADOS"]), false);

        foreach (DataRow row in changed.Rows)
          if (String.Compare(Convert.ToString(row["TIPO"]), Convert.ToString(ownerData)) != 0)
            row.Delete();

        // AcceptChanges turns the rows marked by Delete into removals, so they leave the table
        // instead of waiting as pending deletions.
        changed.AcceptChanges();
      }

      // The key columns other than NOMECOLUNA are hidden, leaving code and description as the
      // visible lookup columns.
      DataProps.SetProps(changed, "CODCOLIGADA",
                         (ColProps.Visible, false),
                         (ColProps.ReadOnly, false)
      );

      DataProps.SetProps(changed, "APLICACAO",
                         (ColProps.Visible, false),
                         (ColProps.ReadOnly, false)
      );

      DataProps.SetProps(changed, "TABDADOS",
                         (ColProps.Visible, false),
                         (ColProps.ReadOnly, false)
      );

      DataProps.SetProps(changed, "NOMECOLUNA",
                         (ColProps.Caption, Properties.Resources.SLibCaptionUFDataPropsCodigo)
      );

      DataProps.SetProps(changed, "DESCRICAO",
                         (ColProps.Caption, Properties.Resources.SLibCaptionUFDataPropsDescricao)
      );
    }

    /// <summary>
    /// Same TIPO filtering as DoReadLookupView, but over the caller's resultFields, which are put
    /// straight into the SELECT. The third LoadUserFieldsDefs argument, realColumnNames in
    /// DoReadView, is true unless validating.
    /// </summary>
    protected override void DoReadLookupValues(DataSet dataSet, string resultFields, object[] filter, object ownerData, bool isValidating)
    {
      DBS.QueryFill(dataSet, "GDEFCOMPL", "SELECT " + resultFields + " FROM GDEFCOMPL (NOLOCK) /*where*/", 0, 0, filter);
      DataTable changed = dataSet.Tables[0];

      if ((changed.Rows.Count > 0) && (ownerData != null))
      {
        SOLRITRAUserFieldsSchema schema = new SOLRITRAUserFieldsSchema(DBS);
        schema.LoadUserFieldsDefs(changed, Convert.ToString(changed.Rows[0]["TABDADOS"]), !isValidating);

        foreach (DataRow row in changed.Rows)
          if (String.Compare(Convert.ToString(row["TIPO"]), Convert.ToString(ownerData)) != 0)
            row.Delete();

        changed.AcceptChanges();
      }
    }

    /// <summary>
    /// Rows that are not being deleted must pass the column-name and description checks of
    /// SOLRITRAUserFieldsUtils, with null read as an empty string. The first failing check's
    /// message is thrown.
    /// </summary>
    protected override void ValidateRow(DataRow row)
    {
      if (row.RowState != DataRowState.Deleted)
      {
        SOLRITRAUserFieldsUtils utils = new SOLRITRAUserFieldsUtils();
        string message;
        if (!utils.IsValidColumnName(SOLRITRAConvert.ToString(row["NOMECOLUNA"], string.Empty), out message))
        {
          throw new SOLRITRAValidateException(message);
        }
        if (!utils.IsValidColumnDescription(SOLRITRAConvert.ToString(row["DESCRICAO"], string.Empty), out message))
        {
          throw new SOLRITRAValidateException(message);
        }
      }
      base.ValidateRow(row);
    }

    /// <summary>
    /// An edited row may keep or grow TAMANHO but never shrink it; e.g. 50 to 40 throws, and 50 to
    /// 60 passes and is widened in DoSaveRecord.
    /// </summary>
    protected override void ValidateRowUpdated(DataRow row)
    {
      if (row.RowState == DataRowState.Modified)
      {
        //Caso o cliente tente diminuir o tamanho do campo, lança uma execeção.
        int tamValOld = SOLRITRAConvert.ToInt32(row["TAMANHO", DataRowVersion.Original]);
        int tamValNew = SOLRITRAConvert.ToInt32(row["TAMANHO"]);
        if (tamValNew < tamValOld)
          throw new SOLRITRAValidateException(Properties.Resources.SLibUserFieldsCanReduceSize);
      }
      base.ValidateRowUpdated(row);
    }
  }
}
