/*
 * Integration tests for DbServices against the local MariaDB. Each test opens its own instance
 * from SOLRITRAFluentFactory, using the MySql.Data.MySqlClient provider name and the shared
 * ConnectionString that MenuDbTests also uses. The assembly attribute below turns off parallel
 * runs for every test class in this assembly.
 */
using System;
using System.Data;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using Xunit;

// As classes de teste dividem o mesmo banco MariaDB (e o servidor de jobs do alias): rodam uma de cada vez.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GARMEREL.Tests
{
    /// <summary>
    /// DbServices no MariaDB de teste (db/start-mariadb.sh), pelo driver que o principal leva: "MySql.Data.MySqlClient".
    /// </summary>
    public class MariaDbTests
    {
        internal const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=garmerel;Uid=garmerel;Pwd=garmerel;Persist Security Info=True";

        [Fact]
        public void DbServices_PeloDriverMySql_ExecutaConsultaComParametro()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", ConnectionString))
            {
                // Parameters are written as :NAME in the SQL and bound in order from the trailing
                // arguments, here a single value.
                object schema = dbs.QueryValue(null, "SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = :NOME", "garmerel");
                Assert.Equal("garmerel", Convert.ToString(schema));
            }
        }

        [Fact]
        public void DbServices_NovoDbServicesNaMesmaConexaoExecutaConsulta()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", ConnectionString))
            {
                // The new instance is built from the open one and must report the MySQL provider
                // type and run a query.
                IDbServices novo = dbs.CreateNewDbServices(dbs);
                Assert.Equal(ProviderType.MysqlClient, novo.ProviderType);
                Assert.Equal(1L, Convert.ToInt64(novo.QueryValue(null, "SELECT 1")));
            }
        }

        [Fact]
        public void DbServices_PreencheDataSetEGravaAlteracao()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", ConnectionString))
            {
                // Dropping the table first lets the test run again after an earlier run stopped
                // before the final DROP.
                dbs.QueryExec("DROP TABLE IF EXISTS ZTESTEDBS");
                // Toda tabela do produto tem as colunas de controle, que o DbServices exige nas sentenças e preenche na gravação
                dbs.QueryExec("CREATE TABLE ZTESTEDBS (ID INT NOT NULL PRIMARY KEY, NOME VARCHAR(40), RECCREATEDBY VARCHAR(50), " +
                              "RECCREATEDON DATETIME, RECMODIFIEDBY VARCHAR(50), RECMODIFIEDON DATETIME)");
                dbs.QueryExec("INSERT INTO ZTESTEDBS (ID, NOME, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (:ID, :NOME, 'teste', $DATE, 'teste', $DATE)", 1, "antes");

                DataSet ds = new DataSet();
                dbs.QueryFill(ds, "ZTESTEDBS", "SELECT ID, NOME, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON FROM ZTESTEDBS WHERE ID = :ID", 1);
                DataTable tabela = ds.Tables["ZTESTEDBS"];
                Assert.Single(tabela.Rows);
                // Only NOME changes in memory. QueryUpdate writes the modified row back, and the
                // next query reads it from the database to confirm the write.
                tabela.Rows[0]["NOME"] = "depois";
                dbs.QueryUpdate(tabela);

                Assert.Equal("depois", Convert.ToString(dbs.QueryValue(null, "SELECT NOME FROM ZTESTEDBS WHERE ID = :ID", 1)));
                dbs.QueryExec("DROP TABLE ZTESTEDBS");
            }
        }
    }
}
