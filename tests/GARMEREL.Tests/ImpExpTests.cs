/*
 * Sends one SQL query definition through the export process and then the import process, using the
 * test MariaDB. The constructor registers four servers in the broker: export, import, the query
 * provider and localization. It also builds an authenticated principal whose CRC comes from the
 * library's own login CRC routine, called through reflection. Dispose clears authentication, so
 * the next test class starts unauthenticated. The single test seeds a GCONSSQL row with one
 * parameter and saves the joined result. It then exports the query, deletes it, imports the
 * exported file and checks that both the key and the joined row come back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.Broker;
using GARMEREL.Lib.Server.ImpExp;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Importação/exportação de objetos gerenciais no MariaDB de teste: o servidor de exportação grava cada objeto
    /// no servidor de arquivos e o processo de importação o lê de lá e o grava pelo provedor (consultas SQL).
    /// </summary>
    public class ImpExpTests : IDisposable
    {
        private const string Driver = "MySql.Data.MySqlClient";

        public ImpExpTests()
        {
            NotifyServerTests.RegistrarNoBroker(typeof(SOLRITRAImpExpExportProcServer), typeof(SOLRITRAImpExpImportProcServer), typeof(SOLRITRAImpExpConsSqlProvider), typeof(SOLRITRALocalizationServer));
            // Creates the context for the test user on the test connection. The principal it
            // returns is changed just below, so its Crc is in place before any server call
            // validates it.
            CorporePrincipal principal = SOLRITRAContextManager.CreateContextData("mestre", "CorporeRM", MariaDbTests.ConnectionString, Driver, "teste", false, false);
            // CRC que o login grava no principal e que SOLRITRAServer.ValidateCRC confere (usuário + string de conexão)
            Type calcType = typeof(SOLRITRAServer).Assembly.GetType("GARMEREL.Lib.Server.SOLRITRACalcCRCLogin", true);
            // CalcCRC is non-public, so its type is created with nonPublic set to true and the
            // method is called through reflection. The input is the user name followed by the
            // lower-cased connection string. The result is cast to short to fit the Crc property.
            principal.Crc = (short)calcType.GetMethod("CalcCRC", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(Activator.CreateInstance(calcType, true), new object[] { principal.Identity.Name + principal.ConnectionString.ToLower(), (ushort)7973 });
        }

        public void Dispose()
        {
            // Turns authentication off so an authenticated context does not carry over into other
            // test classes that share the context manager.
            SOLRITRAContextManager.SetAuthenticated(false);
        }

        private static DataTable Consulta(IDbServices dbs)
        {
            // Joins the query to its parameters, so the result has one row per parameter. The test
            // seeds exactly one parameter, so Assert.Single at the end also catches duplicated
            // parameters after the import.
            return dbs.QuerySelect("GCONSSQL", "SELECT C.TITULO, C.SENTENCA, P.NOME, P.DESCRICAO FROM GCONSSQL C JOIN GCONSSQLPARAMETROS P " +
                "ON P.CODCOLIGADA = C.CODCOLIGADA AND P.APLICACAO = C.APLICACAO AND P.CODSENTENCA = C.CODSENTENCA WHERE C.CODSENTENCA = 'ZTIMPEXP.01'");
        }

        [Fact]
        public void ObjetoExportado_VoltaIgualPelaImportacao()
        {
            // Values for the four control columns. $DATE goes into the SQL text unquoted and is
            // handed to the data layer as it is.
            const string controle = "'teste', $DATE, 'teste', $DATE";
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // Removes rows left by an earlier run, parameters before the query, so the inserts
                // below do not collide on the key.
                dbs.QueryExec("DELETE FROM GCONSSQLPARAMETROS WHERE CODSENTENCA = 'ZTIMPEXP.01'");
                dbs.QueryExec("DELETE FROM GCONSSQL WHERE CODSENTENCA = 'ZTIMPEXP.01'");
                dbs.QueryExec("INSERT INTO GCONSSQL (CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO, SENTENCA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (0, 'G', 'ZTIMPEXP.01', 'Usuários ativos', 'SELECT CODUSUARIO FROM GUSUARIO WHERE STATUS = :STATUS', " + controle + ")");
                dbs.QueryExec("INSERT INTO GCONSSQLPARAMETROS (CODCOLIGADA, APLICACAO, CODSENTENCA, NOME, DESCRICAO, TIPO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                              "VALUES (0, 'G', 'ZTIMPEXP.01', 'STATUS', 'Situação do usuário', 1, " + controle + ")");
            }

            DataTable original;
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
                original = Consulta(dbs);

            // Exportação: o objeto vai para o servidor de arquivos
            var exportacao = new SOLRITRAImpExpExportProcParam { ProviderName = nameof(SOLRITRAImpExpConsSqlProvider), ExportMode = ExportMode.LocalDisk, IsObjectManagement = true, ExtensionName = "consulta.xml" };
            // The key is given in the order the provider filters on: CODCOLIGADA, APLICACAO,
            // CODSENTENCA.
            exportacao.PrimaryKeyList.Add(new object[] { 0, "G", "ZTIMPEXP.01" });
            // Export takes the base parameter type by ref, so the derived object is passed through
            // a variable of the base type. exportacao still points to the same object, and its
            // ExportData is read after the call.
            SOLRITRAParamsProc parametros = exportacao;
            using (IRMSImpExpExportProcServer server = SOLRITRABroker.CreateServer<IRMSImpExpExportProcServer>(nameof(SOLRITRAImpExpExportProcServer)))
                server.Export(ref parametros);
            // Exactly one item must come out for the one key. Its FileId is what the import later
            // reads back from the file server.
            SOLRITRAImpExpDataItem item = Assert.Single(exportacao.ExportData.ImpExpItems);

            // A consulta some da base e volta pela importação do arquivo exportado
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // Deletes the query again so the check below can only pass if the import actually
                // recreates both rows.
                dbs.QueryExec("DELETE FROM GCONSSQLPARAMETROS WHERE CODSENTENCA = 'ZTIMPEXP.01'");
                dbs.QueryExec("DELETE FROM GCONSSQL WHERE CODSENTENCA = 'ZTIMPEXP.01'");
            }
            var importacao = new SOLRITRAImpExpImportProcParam { CodUsuario = "mestre" };
            importacao.FilesId.Add(item.FileId);
            parametros = importacao;
            using (IRMSProcess process = SOLRITRABroker.CreateServer<IRMSProcess>(nameof(SOLRITRAImpExpImportProcServer)))
            {
                process.Execute(ref parametros);
                Assert.Equal(SOLRITRAProcessStatus.OK, process.Status);
            }

            // Non-string key values are converted to short before comparing, because the value
            // read back may be a different integer type than the literal. For example, an int 0
            // becomes (short)0, and "G" and "ZTIMPEXP.01" pass through unchanged.
            Assert.Equal(new object[] { (short)0, "G", "ZTIMPEXP.01" }, Assert.Single(importacao.PrimaryKeyList).Select(v => v is string ? v : (object)Convert.ToInt16(v)).ToArray());
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                DataTable importada = Consulta(dbs);
                // Compares the whole joined row, so the title, SQL text, parameter name and
                // description must all survive the round trip.
                Assert.Equal(original.Rows[0].ItemArray, Assert.Single(importada.Rows.Cast<DataRow>()).ItemArray);
            }
        }
    }
}
