using System;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using Xunit;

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
                object schema = dbs.QueryValue(null, "SELECT SCHEMA_NAME FROM INFORMATION_SCHEMA.SCHEMATA WHERE SCHEMA_NAME = :NOME", "garmerel");
                Assert.Equal("garmerel", Convert.ToString(schema));
            }
        }
    }
}
