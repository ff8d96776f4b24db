using System;
using System.Data;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Tradução do SQL no estilo SQL Server/Oracle pelo DbServices no MariaDB: ROWNUM de subconsulta, DELETE sem FROM, (NOLOCK),
    /// SCHEMA_NAME() e os tipos dos campos complementares.
    /// </summary>
    public class TraducaoMySqlTests : IDisposable
    {
        private readonly IDbServices _dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);

        public TraducaoMySqlTests()
        {
            _dbs.QueryExec("DROP TABLE IF EXISTS ZTRADUCAO");
            _dbs.QueryExec("CREATE TABLE ZTRADUCAO (ID INT NOT NULL PRIMARY KEY, RECCREATEDBY VARCHAR(50), RECCREATEDON DATETIME, " +
                           "RECMODIFIEDBY VARCHAR(50), RECMODIFIEDON DATETIME)");
            for (int id = 1; id <= 3; id++)
                _dbs.QueryExec("INSERT INTO ZTRADUCAO (ID, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                               "VALUES (:ID, 'teste', $DATE, 'teste', $DATE)", id);
        }

        public void Dispose()
        {
            _dbs.QueryExec("DROP TABLE ZTRADUCAO");
            _dbs.Dispose();
        }

        private int[] Ids(DataTable tabela)
        {
            return tabela.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["ID"])).ToArray();
        }

        [Fact]
        public void RowNum_NaSubconsultaLimitaSoASubconsulta_NaExternaASentenca()
        {
            // Como o EXISTS do ramo Oracle de RMMdiServer.GetMenuData: o ROWNUM = 1 de dentro não limita a sentença toda
            DataTable tabela = _dbs.QuerySelect("ZTRADUCAO", "SELECT ID FROM ZTRADUCAO A WHERE EXISTS " +
                "(SELECT 1 FROM ZTRADUCAO B WHERE B.ID >= A.ID AND ROWNUM = 1) AND ROWNUM <= 2 ORDER BY ID");

            Assert.Equal(new[] { 1, 2 }, Ids(tabela));
        }

        [Fact]
        public void DeleteSemFrom_ApagaAsLinhas()
        {
            // Como RMMdiServer.SetAutoLoadActions apaga as ações temporárias de GUSRACTIONPREF
            _dbs.QueryExec("DELETE ZTRADUCAO WHERE ID = :ID", 2);

            Assert.Equal(new[] { 1, 3 }, Ids(_dbs.QuerySelect("ZTRADUCAO", "SELECT ID FROM ZTRADUCAO ORDER BY ID")));
        }

        [Fact]
        public void NoLock_ComParametrosPorNome_SaiDoSql()
        {
            // Os parâmetros por nome passam antes pelo SQLParser, como as consultas ad hoc do ConsSQL
            int id = _dbs.QueryValueChangeType(0, "SELECT ID FROM ZTRADUCAO (NOLOCK) WHERE ID = :ID", new SOLRITRAParameter { Name = "@ID", Value = 3 });

            Assert.Equal(3, id);
        }

        [Fact]
        public void TiposDoSqlServer_ViramOsDoMySql()
        {
            // Como SOLRITRAUserFieldsDefComplServer cria os campos complementares (CheckFieldType) e lê as colunas (SCHEMA_NAME())
            _dbs.QueryExec("ALTER TABLE ZTRADUCAO ADD DATA DATETIME2 NULL, ADD VALOR RMDVALOR2 NULL, ADD MEMO VARCHAR(MAX) NULL");
            DataTable tipos = _dbs.QuerySelect("COLUMNS", "SELECT COLUMN_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = SCHEMA_NAME() " +
                "AND TABLE_NAME = 'ZTRADUCAO' AND COLUMN_NAME IN ('DATA', 'VALOR', 'MEMO') ORDER BY ORDINAL_POSITION");

            Assert.Equal(new[] { "datetime", "decimal(15,2)", "mediumtext" }, tipos.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])));
        }
    }
}
