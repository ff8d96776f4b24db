/*
 * Exercises the data layer on in-memory inputs, with no database: SQL table extraction, schema
 * reading, DataSet merging, saved filters and MySQL paging. Each test builds its own tables or SQL
 * text and checks the output of one library call, so the tests share no state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Data.ORM.SQL;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Camada de dados: extração de tabelas do SQL, schema, DataSets, filtros salvos e dialetos.
    /// </summary>
    public class DbServicesTests
    {
        [Fact]
        public void ExtratorDeTabelas_AchaTabelasDeJoinsESubconsultas_IgnorandoDicasEApelidos()
        {
            // The SQL mixes table hints, schema prefixes, an AS alias, a table-valued function, a
            // subquery, a string literal and a trailing comment that contains FROM.
            const string sql = @"SELECT F.NOME, S.DESCRICAO
                FROM PFUNC F (NOLOCK)
                INNER JOIN PSECAO S WITH (NOLOCK) ON S.CODIGO = F.CODSECAO
                LEFT OUTER JOIN dbo.GCOLIGADA AS C ON C.CODCOLIGADA = F.CODCOLIGADA
                CROSS APPLY dbo.FN_DEPENDENTES(F.CHAPA) FD
                WHERE F.CHAPA IN (SELECT CHAPA FROM PFDEPEND D WHERE D.NOME LIKE 'FROM X%') -- FROM COMENTARIO";
            Hashtable aliases = new Hashtable();

            // Extract fills the aliases table as a side effect and returns the table names in a
            // SortedSet.
            SortedSet<string> tables = RMSSQLTablesExtractor.Extract(sql, aliases);

            // Names come back sorted and without the dbo. prefix. FN_DEPENDENTES from CROSS APPLY
            // is not listed, and the FROM inside the literal and the comment adds no table.
            Assert.Equal(new[] { "GCOLIGADA", "PFDEPEND", "PFUNC", "PSECAO" }, tables.ToArray());
            // Each alias maps to the bare table name, whether it was written with AS, without it,
            // or after a hint.
            Assert.Equal("PFUNC", aliases["F"]);
            Assert.Equal("PSECAO", aliases["S"]);
            Assert.Equal("GCOLIGADA", aliases["C"]);
            Assert.Equal("PFDEPEND", aliases["D"]);
        }

        [Fact]
        public void ExtratorDeTabelas_TabelaRepetidaGeraUmItemPorOcorrencia()
        {
            List<RMSSQLTablesExtractorItem> items = RMSSQLTablesExtractor.ExtractFull(
                "SELECT * FROM GFILIAL A, GCOLIGADA C, GFILIAL B WHERE A.CODFILIAL = B.CODFILIAL");

            // GFILIAL appears twice in the FROM list, so ExtractFull returns one item for each
            // appearance.
            RMSSQLTablesExtractorItem[] filiais = items.Where(i => i.TableName == "GFILIAL").ToArray();
            Assert.Equal(2, filiais.Length);
            // Each item carries the total of 2, its own zero-based position and the alias of that
            // appearance.
            Assert.All(filiais, i => Assert.Equal(2, i.Occurrences));
            Assert.Equal(new[] { 0, 1 }, filiais.Select(i => i.CurrentOccurrence).ToArray());
            Assert.Equal(new[] { "A", "B" }, filiais.Select(i => i.Alias).ToArray());
        }

        [Fact]
        public void SchemaSet_LeAsColunasDoSchemaDoReader()
        {
            DataTable table = new DataTable("GUSUARIO");
            table.Columns.Add("CODUSUARIO", typeof(string)).MaxLength = 20;
            table.Columns.Add("STATUS", typeof(short));
            table.PrimaryKey = new[] { table.Columns["CODUSUARIO"] };

            SOLRITRASchemaSet schema;
            // SOLRITRASchemaSet is built from the schema table that GetSchemaTable produces for
            // the DataTable.
            using (DataTableReader reader = table.CreateDataReader())
                schema = new SOLRITRASchemaSet(reader.GetSchemaTable());

            Assert.Equal(new[] { "CODUSUARIO", "STATUS" }, schema.Select(i => i.ColumnName).ToArray());
            // A lookup by the lowercase name finds CODUSUARIO, so item lookup ignores case.
            SOLRITRASchemaItem codUsuario = schema["codusuario"];
            Assert.Equal(typeof(string), codUsuario.DataType);
            // ColumnSize comes from MaxLength 20, and IsKey from the primary key.
            Assert.Equal(20, codUsuario.ColumnSize);
            Assert.True(codUsuario.IsKey);
            Assert.Equal("GUSUARIO", codUsuario.BaseTableName);
            Assert.Equal("CODUSUARIO", codUsuario.ColumnNameDB);
            Assert.Equal(typeof(short), schema["STATUS"].DataType);
        }

        [Fact]
        public void MergeDataSets_CopiaFilhoAntesDoPaiEMantemEstadoDasLinhas()
        {
            DataSet source = new DataSet();
            // ITEM is added before PEDIDO in the source, the reverse of parent-first order.
            DataTable child = source.Tables.Add("ITEM");
            child.Columns.Add("IDPEDIDO", typeof(int));
            child.Columns.Add("PRODUTO", typeof(string));
            DataTable parent = source.Tables.Add("PEDIDO");
            parent.Columns.Add("ID", typeof(int));
            parent.Rows.Add(1);
            // AcceptChanges makes the parent row Unchanged, while the child row added after it
            // stays Added.
            parent.AcceptChanges();
            child.Rows.Add(1, "CANETA");

            DataSet target = new DataSet();
            DataTable targetParent = target.Tables.Add("PEDIDO");
            targetParent.Columns.Add("ID", typeof(int));
            targetParent.PrimaryKey = new[] { targetParent.Columns["ID"] };
            DataTable targetChild = target.Tables.Add("ITEM");
            targetChild.Columns.Add("IDPEDIDO", typeof(int));
            targetChild.Columns.Add("PRODUTO", typeof(string));
            // The target relation makes ITEM.IDPEDIDO depend on PEDIDO.ID, so copy order matters
            // while constraints are enforced.
            target.Relations.Add("PEDIDO_ITEM", targetParent.Columns["ID"], targetChild.Columns["IDPEDIDO"]);

            DataSetUtils.MergeDataSets(source, target, true, MissingSchemaAction.AddWithKey);

            // Constraints remain on after the merge, and each row keeps its source RowState.
            Assert.True(target.EnforceConstraints);
            Assert.Equal(DataRowState.Unchanged, targetParent.Rows[0].RowState);
            Assert.Equal(DataRowState.Added, targetChild.Rows[0].RowState);
            // GetColumnValues takes a semicolon-separated list of column names and returns their
            // values in that order.
            Assert.Equal(new object[] { 1, "CANETA" }, DataSetUtils.GetColumnValues(targetChild.Rows[0], "IDPEDIDO;PRODUTO"));
        }

        [Fact]
        public void FiltroSalvo_CondicoesViramSqlComMarcadoresEValidamALinha()
        {
            DataTable conditions = new DataTable("GCONDICAO");
            foreach (string column in new[] { "ID", "PARENT", "CAMPO", "OPERADOR", "VALOR", "OPERADOR2", "VALOR2", "OPERADORLOGICO", "ORDEM" })
                conditions.Columns.Add(column, typeof(string));
            // Row 1 is a leaf condition whose IN values are given as a semicolon list.
            conditions.Rows.Add("1", null, "CODFILIAL", "IN", "1;2", null, null, null, "1");
            // Row 2 has no field and acts as a group: rows 3 and 4 name it as PARENT, and its AND
            // joins the group to row 1.
            conditions.Rows.Add("2", null, null, null, null, null, null, "AND", "2");
            conditions.Rows.Add("3", "2", "NOME", "LIKE", "A%", null, null, null, "3");
            // The OR on row 4 joins it to row 3 inside the group. The date is given as pt-BR
            // day-first text.
            conditions.Rows.Add("4", "2", "DATA", ">=", "31/01/2024", null, null, "OR", "4");

            DataTable schema = new DataTable("GFILIAL");
            schema.Columns.Add("CODFILIAL", typeof(int));
            schema.Columns.Add("NOME", typeof(string));
            schema.Columns.Add("DATA", typeof(DateTime));

            // The schema types show in the output: CODFILIAL's numbers stay bare, NOME's text is
            // quoted, and DATA's text becomes an Oracle TO_DATE in year-month-day order.
            SOLRITRAFilterExpression expression = SOLRITRAFilterExpression.FromConditions(conditions, schema, SOLRITRAFilterDbType.Oracle, new CultureInfo("pt-BR"));

            Assert.Equal("(<CODFILIAL> IN (1, 2)) AND ((<NOME> LIKE 'A%') OR (<DATA> >= TO_DATE('2024-01-31 00:00:00', 'YYYY-MM-DD HH24:MI:SS')))",
                expression.GetSQLExpression(true, new CultureInfo("pt-BR")));
            // Only the three leaf conditions are listed as fields; the group row contributes none.
            Assert.Equal(new[] { "CODFILIAL", "NOME", "DATA" }, expression.Select(e => e.FieldName).ToArray());

            SOLRITRAFilterItem item = new SOLRITRAFilterItem(1, 10, "Filiais", "GFILIAL", expression);
            // Code 2 passes the IN. NOME BETA fails the LIKE, but the later date satisfies the
            // other branch of the OR.
            Assert.True(item.ValidateRow(schema.Rows.Add(2, "BETA", new DateTime(2024, 2, 1))));
            // Code 3 fails the IN, so nothing in the rest of the expression can make it true.
            Assert.False(item.ValidateRow(schema.Rows.Add(3, "ALFA", new DateTime(2024, 2, 1))));
            // Code 1 passes the IN, but both branches of the OR fail: NOME does not start with A
            // and the date is earlier.
            Assert.False(item.ValidateRow(schema.Rows.Add(1, "BETA", new DateTime(2023, 12, 1))));
        }

        [Fact]
        public void DialetoMySql_PaginaComLimitEOffsetParametrizados()
        {
            IDictionary<string, object> parameters = new Dictionary<string, object>();

            // Page 3 with 20 rows per page skips (3 - 1) * 20 = 40 rows. The trailing semicolon of
            // the input is dropped before LIMIT is appended.
            string sql = new MySqlDialect().GetPagingSql("SELECT ID FROM GTESTE ORDER BY ID;", 3, 20, parameters);

            Assert.Equal("SELECT ID FROM GTESTE ORDER BY ID LIMIT @takeRows_1 OFFSET @skipRows_0", sql);
            // Parameter names carry a counter suffix, skipRows_0 then takeRows_1, and are stored
            // without the @ used in the SQL.
            Assert.Equal(40, parameters["skipRows_0"]);
            Assert.Equal(20, parameters["takeRows_1"]);
        }
    }
}
