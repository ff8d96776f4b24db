/*
 * Looks up Brazilian postal codes (CEP) with their street, district, city and state data by
 * building one SQL text per database dialect and filling a DataTable from it. CEPSearch rejects an
 * empty filter set, writes a base select over streets and localities, and has QueryParams append
 * the filter conditions. It then appends a second select over the special-CEP table and filters it
 * again with the union flag set. CEPSearchByCode runs a single-code search and maps the first row
 * through GetCEPFromRow, while IsCEPAvailable checks whether the locality table has any rows. Each
 * query opens the shared DBS connection and closes it in a finally block.
 */
using System;
using System.Collections;
using System.Data;

namespace GARMEREL.Lib.Server
{
  //###############################################################################################
  public interface IRMSCEPServer : IRMSServer
  {
    /// <summary>
    /// Contract exposed by the server: a filtered search returning a table, a single-code lookup,
    /// and a check that locality data exists.
    /// </summary>
    DataTable CEPSearch(CEPInfoRequest info);
    CEPInfoResponse CEPSearchByCode(string cepCode);
    bool IsCEPAvailable();
  }
  //###############################################################################################


  //###############################################################################################
  /// <summary>
  /// Esta classe fornece serviços relacionados a informações de CEP de Código internacional de Endereçamento de Correspondência
  /// </summary>
  [SOLRITRAServerInfo("", "")]
  public class RMSCEPServer : SOLRITRAServer, IRMSCEPServer, GARMEREL.Lib.IRMSCEPServer
  {
    /// <summary>
    /// Retorna um DataTable com a lista de CEPs de acordo com os dados passados no parâmetro 'info').
    /// O DataTable retornado deve ser gerenciado pelo chamador do processo (o método Dispose do DataTable deve ser chamado)
    /// </summary>
    /// <param name="info"></param>
    public DataTable CEPSearch(CEPInfoRequest info)
    {
      // An empty filter set is rejected before any SQL is built; on the non-Oracle path each
      // select ends in a bare "WHERE " that would otherwise be left with no condition.
      if (info.Request.Count == 0)
        throw new ApplicationException(Properties.Resources.SLibValidNaoForamInformadosParametroProcCEP);

      InitServer();

      string sqlStatement = "";
      // The Oracle branch uses (+) outer joins and a fixed WHERE clause, so every appended filter
      // needs a leading AND; the other branch uses ANSI joins and ends each select at a bare
      // WHERE.
      if (DBS.IsOracle)
      {
        sqlStatement += @"SELECT 
                            NVL(GLOGRADOURO.CEP,GLOCALIDADE.CEP) CEP, 
                            GLOGRADOURO.TIPO TIPOLOGRADOURO,
                            GLOGRADOURO.NOME NOMELOGRADOURO, 
                            GLOGRADOURO.COMPLEMENTO COMPLEMENTO,
                            GBAIRRO.NOME BAIRRO, GLOCALIDADE.NOME NOME, 
                            NVL(GLOGRADOURO.UF,GLOCALIDADE.UF) UF,
                            GLOCALIDADE.TIPOLOCALIDADE TIPOLOCALIDADE, 
                            GLOCALIDADE.CODLOCALIDADE CODLOCALIDADE, 
                            GMUNICIPIO.CODMUNICIPIO CODMUNICIPIO
                          FROM GLOGRADOURO, GLOCALIDADE (NOLOCK), GMUNICIPIO (NOLOCK), GBAIRRO (NOLOCK), GETD (NOLOCK)
                          WHERE
                            (GLOCALIDADE.UF = GMUNICIPIO.CODETDMUNICIPIO(+) AND UPPER(GLOCALIDADE.NOME) = UPPER(GMUNICIPIO.NOMEMUNICIPIO(+)))
                            AND (GLOGRADOURO.CODLOCALIDADE(+) = GLOCALIDADE.CODLOCALIDADE) 
                            AND (GLOGRADOURO.CODBAIRROINI = GBAIRRO.CODBAIRRO(+)) 
                            AND (GLOGRADOURO.UF = GETD.CODETD(+))";
        // Filters the street/locality half; with the union flag false, QueryParams targets
        // GLOGRADOURO and locality columns.
        this.QueryParams(ref sqlStatement, false, info.Request);
        // The second half adds special CEPs and takes the street type as the text before the first
        // space of ENDERECO. Both halves yield the same ten columns in the same order so the UNION
        // lines up, and this UNION drops duplicate rows.
        sqlStatement += @" UNION SELECT 
                            GCEPESPECIAL.CEP,
                            SUBSTR(GCEPESPECIAL.ENDERECO,1,INSTR(GCEPESPECIAL.ENDERECO,' ',1) - 1) AS TIPOLOGRADOURO,
                            CONCAT(CONCAT(GCEPESPECIAL.NOME,'-'), GCEPESPECIAL.ENDERECO) AS NOMELOGRADOURO,
                            ' ' AS COMPLEMENTO,
                            GBAIRRO.NOME AS BAIRRO,
                            GLOCALIDADE.NOME AS NOME,
                            GCEPESPECIAL.UF,
                            GLOCALIDADE.TIPOLOCALIDADE TIPOLOCALIDADE,
                            GLOCALIDADE.CODLOCALIDADE CODLOCALIDADE,
                            GMUNICIPIO.CODMUNICIPIO CODMUNICIPIO
                          FROM GCEPESPECIAL (NOLOCK), GLOCALIDADE (NOLOCK), GMUNICIPIO (NOLOCK), GBAIRRO (NOLOCK), GETD (NOLOCK)
                          WHERE
                            (GLOCALIDADE.UF = GMUNICIPIO.CODETDMUNICIPIO(+) AND UPPER(GLOCALIDADE.NOME) = UPPER(GMUNICIPIO.NOMEMUNICIPIO(+)))
                            AND (GCEPESPECIAL.CODLOCALIDADE = GLOCALIDADE.CODLOCALIDADE(+))
                            AND (GCEPESPECIAL.CODBAIRRO = GBAIRRO.CODBAIRRO(+))
                            AND (GCEPESPECIAL.UF = GETD.CODETD(+))";
        // The same filters again, now mapped to GCEPESPECIAL columns; each filter set must follow
        // its own select's WHERE, so the order of these appends matters.
        this.QueryParams(ref sqlStatement, true, info.Request);
      }
      else
      {
        sqlStatement += "SELECT ISNULL(GLOGRADOURO.CEP,LOCAIS.CEP) CEP, GLOGRADOURO.TIPO AS TIPOLOGRADOURO, GLOGRADOURO.NOME AS NOMELOGRADOURO, GLOGRADOURO.COMPLEMENTO, GBAIRRO.NOME AS BAIRRO, LOCAIS.NOME AS NOME, ISNULL(GLOGRADOURO.UF,LOCAIS.UF) UF, LOCAIS.TIPOLOCALIDADE TIPOLOCALIDADE, LOCAIS.CODLOCALIDADE CODLOCALIDADE, LOCAIS.CODMUNICIPIO CODMUNICIPIO FROM GLOGRADOURO (NOLOCK) RIGHT JOIN  ( SELECT CEP,TIPOLOCALIDADE,CODLOCALIDADE,CODMUNICIPIO,UF,NOME FROM GLOCALIDADE (NOLOCK) LEFT JOIN GMUNICIPIO ON (UF = CODETDMUNICIPIO AND NOME = NOMEMUNICIPIO) ) LOCAIS ON (GLOGRADOURO.CODLOCALIDADE = LOCAIS.CODLOCALIDADE) LEFT JOIN GBAIRRO ON (GLOGRADOURO.CODBAIRROINI = GBAIRRO.CODBAIRRO) LEFT JOIN GETD ON (GLOGRADOURO.UF = GETD.CODETD) WHERE ";
        this.QueryParams(ref sqlStatement, false, info.Request);
        // SQRT(SQUARE(n)) is an absolute value, so the SUBSTRING length is never negative. For
        // ENDERECO "RUA X", CHARINDEX gives 4 and the length is 3, yielding "RUA". With no space,
        // CHARINDEX gives 0, the length becomes 1 and only the first character is kept. UNION ALL
        // keeps duplicate rows here.
        sqlStatement += "UNION ALL SELECT GCEPESPECIAL.CEP,  SUBSTRING(ENDERECO,1,CAST(SQRT(SQUARE(CHARINDEX(' ',ENDERECO) - 1)) AS INT)) AS TIPOLOGRADOURO,  GCEPESPECIAL.ENDERECO AS NOMELOGRADOURO,  ' ' AS COMPLEMENTO,  GBAIRRO.NOME AS BAIRRO,  LOCAIS.NOME AS NOME,  GCEPESPECIAL.UF, LOCAIS.TIPOLOCALIDADE TIPOLOCALIDADE, LOCAIS.CODLOCALIDADE CODLOCALIDADE, LOCAIS.CODMUNICIPIO CODMUNICIPIO FROM GCEPESPECIAL (NOLOCK) LEFT JOIN  ( SELECT CEP,TIPOLOCALIDADE,CODLOCALIDADE,CODMUNICIPIO,UF,NOME FROM GLOCALIDADE (NOLOCK) LEFT JOIN GMUNICIPIO ON (UF = CODETDMUNICIPIO AND NOME = NOMEMUNICIPIO) ) LOCAIS ON (GCEPESPECIAL.CODLOCALIDADE = LOCAIS.CODLOCALIDADE)  LEFT JOIN GBAIRRO (NOLOCK) ON (GCEPESPECIAL.CODBAIRRO = GBAIRRO.CODBAIRRO)  LEFT JOIN GETD (NOLOCK) ON (GCEPESPECIAL.UF = GETD.CODETD)  WHERE ";
        this.QueryParams(ref sqlStatement, true, info.Request);
      }

      DataSet CEPDataSetLookUp = new DataSet();
      // The connection stays open only for the fill and the column setup, and is closed in finally
      // even when the query throws.
      DBS.OpenConnection();
      try
      {
        DBS.QueryFill(CEPDataSetLookUp, "CEPDataSet", sqlStatement, null);

				//Ajusta a propriedade caption para que a descrição do campo
				//apareça no grid de pesquisa.
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "CEP", ColProps.Caption, Properties.Resources.SLibCaptionCEP);
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "TIPOLOGRADOURO", ColProps.Caption, Properties.Resources.SLibCaptionTipoLogradouro);
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "NOMELOGRADOURO", ColProps.Caption, Properties.Resources.SLibCaptionLogradouro);
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "COMPLEMENTO", ColProps.Caption, Properties.Resources.SLibCaptionComplemento);
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "BAIRRO", ColProps.Caption, Properties.Resources.SLibCaptionBairro);
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "NOME", ColProps.Caption, Properties.Resources.SLibCaptionCidade);
				DataProps.SetProps(CEPDataSetLookUp.Tables[0], "UF", ColProps.Caption, Properties.Resources.SLibCaptionUF);

        //Ajusta a propriedade visible do TIPOLOCALIDADE, CODLOCALIDADE e CODMUNICIPIO para que não apareçam no lookup
        DataProps.SetProps(CEPDataSetLookUp.Tables[0], "TIPOLOCALIDADE", ColProps.Visible, false);
        DataProps.SetProps(CEPDataSetLookUp.Tables[0], "CODLOCALIDADE", ColProps.Visible, false);
        DataProps.SetProps(CEPDataSetLookUp.Tables[0], "CODMUNICIPIO", ColProps.Visible, false);
      }
      finally
      {
        DBS.CloseConnection();
      }
      // Tables[0] is the "CEPDataSet" table filled above.
      return CEPDataSetLookUp.Tables[0];
    }

    /// <summary>
    /// Appends one condition per key of Params to sqlStatement; keys are CEPData values and values
    /// are strings. The union flag chooses between columns of the street/locality select and those
    /// of GCEPESPECIAL.
    /// </summary>
    private void QueryParams(ref string sqlStatement, bool union, Hashtable Params)
    {
      int i = 0;
      foreach (CEPData cData in Params.Keys)
      {
        // On Oracle the fixed WHERE already holds conditions, so even the first filter gets AND;
        // elsewhere only filters after the first do. Hashtable key order can vary, which does not
        // change an AND chain.
        if ((i > 0) || DBS.IsOracle) sqlStatement += " AND ";
        switch (cData)
        {
          case CEPData.Logradouro:
            if (!union)
              sqlStatement += this.LikeStatement("GLOGRADOURO.NOME", (string)Params[cData]);
            else
            {
              // Oracle and MySQL join strings with CONCAT, and the other path uses +; the pattern
              // is matched against the name and the address joined by a space.
              if (DBS.IsOracle || DBS.DatabaseType == GARMEREL.Lib.Data.DatabaseType.MySql)
                sqlStatement += this.LikeStatement("CONCAT(CONCAT(GCEPESPECIAL.NOME,' '),GCEPESPECIAL.ENDERECO)", (string)Params[cData]);
              else
                sqlStatement += this.LikeStatement("GCEPESPECIAL.NOME + ' ' + GCEPESPECIAL.ENDERECO", (string)Params[cData]);
            }
            break;
          case CEPData.TipoLogradouro:
            if (!union)
              sqlStatement += this.LikeStatement("GLOGRADOURO.TIPO", (string)Params[cData]);
            else
            {
              if (DBS.IsOracle)
                sqlStatement += this.LikeStatement("SUBSTR(GCEPESPECIAL.ENDERECO,1,INSTR(GCEPESPECIAL.ENDERECO,' ',1) - 1)", (string)Params[cData]);
              else
                sqlStatement += this.LikeStatement("SUBSTRING(ENDERECO,1,CAST(SQRT(SQUARE(CHARINDEX(' ',ENDERECO) - 1)) AS INT))", (string)Params[cData]);
            }
            break;
          case CEPData.Localidade:
            if (DBS.IsOracle)
              sqlStatement += this.LikeStatement("GLOCALIDADE.NOME", (string)Params[cData]);
            else
              sqlStatement += this.LikeStatement("LOCAIS.NOME", (string)Params[cData]);
            break;
          case CEPData.UF:
            // The state filter matches either the state code or the state name.
            sqlStatement += " (" + this.LikeStatement("GETD.CODETD", (string)Params[cData]) + " OR " + this.LikeStatement("GETD.NOME", (string)Params[cData]) + ") ";
            break;
          case CEPData.Bairro:
            sqlStatement += this.LikeStatement("GBAIRRO.NOME", (string)Params[cData]);
            break;
          case CEPData.CEP:
            // Non-digits are dropped, so "01310-100" becomes "01310100"; any input that does not
            // leave exactly eight digits throws. Since only digits remain, the value is placed
            // into the SQL without escaping.
            string cepTemp = (string)Params[cData];
            string cep = "";
            foreach (char c in cepTemp)
              if (Char.IsDigit(c))
                cep += c.ToString();

            if (cep.Length != 8)
              throw new SOLRITRAApplicationException(Properties.Resources.SLibValidCEP);

            // The first select matches the code on either the street or its locality; the union
            // select matches only on the special-CEP row.
            if (!union)
              if (DBS.IsOracle)
                sqlStatement += "((GLOGRADOURO.CEP = '" + cep + "') OR (GLOCALIDADE.CEP = '" + cep + "'))";
              else
                sqlStatement += "((GLOGRADOURO.CEP = '" + cep + "') OR (LOCAIS.CEP = '" + cep + "'))";
            else
              sqlStatement += "(GCEPESPECIAL.CEP = '" + cep + "')";
            break;
        }
        i++;
      }
    }

    private string LikeStatement(string field, string value)
    {
      // Builds a contains-match condition and doubles single quotes: the field GBAIRRO.NOME with
      // the value D'Avila gives " (GBAIRRO.NOME LIKE '%D''Avila%') ". A null value yields the
      // pattern '%%'.
      return " (" + field + " LIKE '%" + value?.Replace("'", "''") + "%') ";
    }

    /// <summary>
    /// Utiliza o método CEPSearch(info) passando um request por CEP.
    /// Retorna um registro do tipo CEPInfoResponse com toda a informação do retorno do CEP solicitado.
    /// </summary>
    /// <param name="cepCode"></param>
    public CEPInfoResponse CEPSearchByCode(string cepCode)
    {
      CEPInfoResponse reg;
      CEPInfoRequest request = new CEPInfoRequest
      {
        CEP = cepCode
      };
      // Any CEPSearch exception, such as an invalid code, passes straight to the caller.
      DataTable CEPTable = this.CEPSearch(request);
      // When rows are found, only the first is mapped and RegCount reports how many matched; with
      // no rows, a response with AchouRegistro false is returned instead of throwing.
      if (CEPTable.Rows.Count > 0)
      {
        reg = this.GetCEPFromRow(CEPTable, 0);
        reg.RegCount = CEPTable.Rows.Count;
      }
      else
        reg = new CEPInfoResponse
        {
          AchouRegistro = false
        };

      return reg;
    }

    public CEPInfoResponse GetCEPFromRow(DataTable table, int rowIndex)
    {
      // Throws if rowIndex is out of range. The column reads rely on the names produced by
      // CEPSearch's selects, and Convert.ToString turns DBNull into an empty string. RegCount is 1
      // here, and CEPSearchByCode overwrites it.
      DataRow row = table.Rows[rowIndex];
      return new CEPInfoResponse
      {
        CEP = Convert.ToString(row["CEP"]),
        UF = Convert.ToString(row["UF"]),
        Nome = Convert.ToString(row["NOME"]),
        TipoLocalidade = Convert.ToString(row["TIPOLOCALIDADE"]),
        CodLocalidade = Convert.ToString(row["CODLOCALIDADE"]),
        CodMunicipio = Convert.ToString(row["CODMUNICIPIO"]),
        Bairro = Convert.ToString(row["BAIRRO"]),
        TipoLogradouro = Convert.ToString(row["TIPOLOGRADOURO"]),
        NomeLogradouro = Convert.ToString(row["NOMELOGRADOURO"]),
        ComplLogradouro = Convert.ToString(row["COMPLEMENTO"]),
        AchouRegistro = true,
        RegCount = 1
      };
    }

    public bool IsCEPAvailable()
    {
      // InitServer runs before DBS is read, as in CEPSearch.
      InitServer();
      string sql = "";
      // SQL Server limits the result with TOP; every other database gets the ROWNUM form.
      if (DBS.IsSqlServer)
        sql = "SELECT TOP 1 1 FROM GLOCALIDADE (NOLOCK)";
      else
        sql = "SELECT 1 FROM GLOCALIDADE WHERE ROWNUM <= 1";

      DBS.OpenConnection();
      try
      {

        DataSet ds = new DataSet();
        DBS.QueryFill(ds, "CEP", sql, null);
        // True when the locality table holds at least one row; the finally block still closes the
        // connection after this return.
        return (ds.Tables[0].Rows.Count > 0);
      }
      finally
      {
        DBS.CloseConnection();
      }
    }

  }
  //###############################################################################################

}
