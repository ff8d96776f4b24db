/*
 * Tests SOLRITRADataServer's lookup-value extraction, first directly on an in-memory DataSet and
 * then through a running Host. DataServerFake subclasses the server only to reach GetLookupValues.
 * NewLookupDataSet builds a one-table GCOLIGADA set, with or without a row, whose CGC column holds
 * DBNull. The Host test seeds GPARTSUSR rows for one user and logs that user in through the login
 * server. It then sets the returned context and asks the lookup server for fields of two records
 * in a single call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Update;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Regras do SOLRITRADataServer: valores devolvidos pelo ReadLookupValues e o lookup de um cliente pelo Host
    /// (SOLRITRALookupServer sobre o SOLRITRAPartsServer).
    /// </summary>
    [Collection("Host")]
    public class DataServerTests : IClassFixture<LoginServerFixture>
    {
        /// <summary>
        /// Exposes GetLookupValues, which is reachable from a subclass, as a public static method
        /// the tests can call.
        /// </summary>
        private class DataServerFake : SOLRITRADataServer
        {
            public static object[] Values(DataSet dataSet, string[] resultFields)
            {
                return GetLookupValues(dataSet, resultFields);
            }
        }

        private static DataSet NewLookupDataSet(bool withRow)
        {
            DataSet dataSet = new DataSet();
            DataTable table = dataSet.Tables.Add("GCOLIGADA");
            table.Columns.Add("CODCOLIGADA", typeof(int));
            table.Columns.Add("NOME", typeof(string));
            table.Columns.Add("CGC", typeof(string));
            if (withRow)
                table.Rows.Add(5, "Coligada 5", DBNull.Value);
            return dataSet;
        }

        [Fact]
        public void ReadLookupValues_RetornaOsCamposNaOrdemPedida()
        {
            // The second name has surrounding spaces yet still matches CODCOLIGADA, so names are
            // trimmed. Values come back in the requested order, not in column order.
            object[] values = DataServerFake.Values(NewLookupDataSet(true), new[] { "NOME", " CODCOLIGADA " });

            Assert.Equal(new object[] { "Coligada 5", 5 }, values);
        }

        [Fact]
        public void ReadLookupValues_CampoInexistenteOuNuloVemNull()
        {
            object[] values = DataServerFake.Values(NewLookupDataSet(true), new[] { "CGC", "NAOEXISTE", "CODCOLIGADA" });

            // DBNull in CGC and the unknown column NAOEXISTE both yield null, and the remaining
            // field is still read.
            Assert.Equal(new object[] { null, null, 5 }, values);
        }

        [Fact]
        public void ReadLookupValues_SemCamposRetornaTodasAsColunas()
        {
            object[] values = DataServerFake.Values(NewLookupDataSet(true), null);

            // With null as the field list, every column comes back in table order, and DBNull is
            // turned into null.
            Assert.Equal(new object[] { 5, "Coligada 5", null }, values);
        }

        [Fact]
        public void Host_LookupDosCenariosPeloLookupServer_RetornaOsCamposPedidos()
        {
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
            {
                // Rows for this user are deleted first, so reruns do not collide on insert.
                dbs.QueryExec("DELETE FROM GPARTSUSR WHERE CODUSUARIO = 'ztlogin_ok'");
                foreach (int guia in new[] { 7, 8 })
                    dbs.QueryExec("INSERT INTO GPARTSUSR (CODCOLIGADA, CODUSUARIO, CODGUIA, NOME, PINDEX, CODSISTEMA, VERSAO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (1, 'ztlogin_ok', :1, :2, 0, 'G', '1', 'teste', $DATE, 'teste', $DATE)", guia, "Cenario " + guia);
            }
            var host = new SOLRITRAHostConnection("127.0.0.1", 18051);
            SOLRITRALoginErrorCode codigo;
            string mensagem;
            // ExecuteWeb logs the user in on the Host, and its result becomes the current context
            // for the calls that follow. The out code and message are not checked.
            SOLRITRAContextManager.SetContextData(((IRMSLoginServer)SOLRITRABroker.GetServerInstance(typeof(IRMSLoginServer), "SOLRITRALoginServer", false, host))
                .ExecuteWeb(LoginServerFixture.Alias, "ztlogin_ok", LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem));
            try
            {
                var lookup = (IRMSLookupServer)SOLRITRABroker.GetServerInstance(typeof(IRMSLookupServer), "SOLRITRALookupServer", false, host);
                // Each item names SOLRITRAPartsServer, the fields to read, and a filter with :1
                // and :2 followed by their values, selecting guia 7 or guia 8.
                Func<string[], List<object[]>> ler = campos => lookup.ReadLookupValuesAssync(new ReadLookupValuesAssyncEventArgs
                {
                    Context = new SOLRITRAContext { CodColigada = 1, CodSistema = "G", CodUsuario = "ztlogin_ok" },
                    Items = new List<ReadLookupValuesAssyncItem>
                    {
                        new ReadLookupValuesAssyncItem("SOLRITRAPartsServer", campos, new object[] { "CODUSUARIO = :1 AND CODGUIA = :2", "ztlogin_ok", 7 }, null, false),
                        new ReadLookupValuesAssyncItem("SOLRITRAPartsServer", campos, new object[] { "CODUSUARIO = :1 AND CODGUIA = :2", "ztlogin_ok", 8 }, null, false)
                    }
                });

                // The result holds one value array per item, in item order, and each array holds
                // the requested fields in the requested order.
                Assert.Equal(new[] { new object[] { "Cenario 7" }, new object[] { "Cenario 8" } }, ler(new[] { "NOME" }));
                Assert.Equal(new[] { new object[] { "Cenario 7", 7 }, new object[] { "Cenario 8", 8 } }, ler(new[] { "NOME", "CODGUIA" }));
            }
            finally
            {
                // Clears the context even if an assert fails, so later tests start without it.
                SOLRITRAContextManager.SetContextData(null);
            }
        }

        [Fact]
        public void ReadLookupValues_SemRegistroRetornaNull()
        {
            // A table without rows and a DataSet without tables both give null rather than an
            // empty array.
            Assert.Null(DataServerFake.Values(NewLookupDataSet(false), new[] { "NOME" }));
            Assert.Null(DataServerFake.Values(new DataSet(), new[] { "NOME" }));
        }
    }
}
