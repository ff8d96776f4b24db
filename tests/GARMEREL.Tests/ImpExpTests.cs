/*
 * Round-trip test of managed-object export and import through the Host. It seeds two SQL query
 * rows, each with one parameter, in the test database, and exports them by primary key through the
 * export server. It then deletes them, imports the returned file ids and compares the rows. A
 * second test builds an export file by hand, uploads it to the file server and expects the import
 * process to fail with the inconsistency resource message. Both tests run under the fixture
 * principal set as context data in the constructor. Rows are cleared by the ZTIMPEXP.% code
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.ImpExp;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.ImpExp;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Importação/exportação de objetos gerenciais por um cliente do Host (MariaDB de teste): o servidor de exportação grava
    /// cada objeto no servidor de arquivos e devolve no parâmetro os itens com os ids dos arquivos; o processo de importação
    /// os lê de lá e os grava pelo provedor (consultas SQL, dos testes: o Host do produto não tem provedor).
    /// </summary>
    [Collection("Host")]
    public class ImpExpTests : IClassFixture<BrokerClientFixture>
    {
        private const string Driver = "MySql.Data.MySqlClient";
        /// <summary>
        /// Codes of the two seeded queries, in the order expected back from the export items and
        /// the import keys, matching the ORDER BY CODSENTENCA in Consultas.
        /// </summary>
        private static readonly string[] Sentencas = { "ZTIMPEXP.01", "ZTIMPEXP.02" };
        private readonly BrokerClientFixture _fixture;

        public ImpExpTests(BrokerClientFixture fixture)
        {
            _fixture = fixture;
            // Each test instance sets the fixture's principal as context data before any server is
            // obtained through the broker.
            SOLRITRAContextManager.SetContextData(fixture.Principal);
        }

        private T Servidor<T>(string id)
        {
            // Casts whatever the broker returns for type T and the given id, bound to the
            // fixture's Host; the false argument is passed as it stands.
            return (T)SOLRITRABroker.GetServerInstance(typeof(T), id, false, _fixture.Host);
        }

        private static DataTable Consultas(IDbServices dbs)
        {
            // Joins each query to its parameters, giving one row per parameter; with one STATUS
            // parameter per query, two rows come back in code order, so the before and after
            // tables line up.
            return dbs.QuerySelect("GCONSSQL", "SELECT C.TITULO, C.SENTENCA, P.NOME, P.DESCRICAO FROM GCONSSQL C JOIN GCONSSQLPARAMETROS P " +
                "ON P.CODCOLIGADA = C.CODCOLIGADA AND P.APLICACAO = C.APLICACAO AND P.CODSENTENCA = C.CODSENTENCA WHERE C.CODSENTENCA LIKE 'ZTIMPEXP.%' ORDER BY C.CODSENTENCA");
        }

        private static void Apagar(IDbServices dbs)
        {
            // Parameter rows are removed before their query rows.
            dbs.QueryExec("DELETE FROM GCONSSQLPARAMETROS WHERE CODSENTENCA LIKE 'ZTIMPEXP.%'");
            dbs.QueryExec("DELETE FROM GCONSSQL WHERE CODSENTENCA LIKE 'ZTIMPEXP.%'");
        }

        [Fact]
        public void ObjetosExportadosPeloCliente_VoltamIguaisPelaImportacao()
        {
            // The same literal list fills the four control columns (created by/on, modified by/on)
            // in both inserts; $DATE is passed inside the SQL text as it stands.
            const string controle = "'teste', $DATE, 'teste', $DATE";
            DataTable original;
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
            {
                // Clears leftovers from earlier runs before seeding.
                Apagar(dbs);
                foreach (string sentenca in Sentencas)
                {
                    // :1 and :2 take the positional arguments, for example code ZTIMPEXP.01 with
                    // title "Usuários ZTIMPEXP.01".
                    dbs.QueryExec("INSERT INTO GCONSSQL (CODCOLIGADA, APLICACAO, CODSENTENCA, TITULO, SENTENCA, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (0, 'G', :1, :2, 'SELECT CODUSUARIO FROM GUSUARIO WHERE STATUS = :STATUS', " + controle + ")", sentenca, "Usuários " + sentenca);
                    dbs.QueryExec("INSERT INTO GCONSSQLPARAMETROS (CODCOLIGADA, APLICACAO, CODSENTENCA, NOME, DESCRICAO, TIPO, RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON) " +
                                  "VALUES (0, 'G', :1, 'STATUS', 'Situação do usuário', 1, " + controle + ")", sentenca);
                }
                // Snapshot of the seeded rows, compared at the end with what the import writes
                // back.
                original = Consultas(dbs);
            }

            // Exportação pelo Host: os itens, com os ids dos arquivos gravados, voltam no parâmetro
            var exportacao = new SOLRITRAImpExpExportProcParam { ProviderName = nameof(SOLRITRAImpExpConsSqlProvider), ExportMode = ExportMode.LocalDisk, IsObjectManagement = true, ExtensionName = "consulta.xml" };
            foreach (string sentenca in Sentencas)
                exportacao.PrimaryKeyList.Add(new object[] { 0, "G", sentenca });
            // Export takes the parameter by ref as the base type, so it is held in a base-typed
            // variable and cast back afterwards to read ExportData.
            SOLRITRAParamsProc parametros = exportacao;
            Servidor<IRMSImpExpExportProcServer>(nameof(SOLRITRAImpExpExportProcServer)).Export(ref parametros);
            List<SOLRITRAImpExpDataItem> itens = ((SOLRITRAImpExpExportProcParam)parametros).ExportData.ImpExpItems;
            // The third element of each original key is the query code; items must come back in
            // PrimaryKeyList order.
            Assert.Equal(Sentencas, itens.Select(i => ((object[])i.OriginalKey)[2]).ToArray());
            // Every item must carry a real file id, since the import below receives only these
            // ids.
            Assert.DoesNotContain(Guid.Empty, itens.Select(i => i.FileId));

            // As consultas somem da base e voltam pelo processo de importação dos arquivos exportados
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
                Apagar(dbs);
            var importacao = new SOLRITRAImpExpImportProcParam { CodUsuario = "ztlogin_ok" };
            importacao.FilesId.AddRange(itens.Select(i => i.FileId));
            parametros = importacao;
            // Import runs through the generic process interface, also by ref; after this
            // parametros refers to the import parameter.
            Servidor<IRMSProcess>(nameof(SOLRITRAImpExpImportProcServer)).Execute(ref parametros);

            // The import fills PrimaryKeyList with the keys it wrote, expected in the seeded
            // order.
            Assert.Equal(Sentencas, parametros.PrimaryKeyList.Select(chave => chave[2]).ToArray());
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices(Driver, MariaDbTests.ConnectionString))
                Assert.Equal(original.Rows.Cast<DataRow>().Select(r => r.ItemArray), Consultas(dbs).Rows.Cast<DataRow>().Select(r => r.ItemArray));
        }

        [Fact]
        public void ArquivoComTipoForaDoProduto_NaoEImportado()
        {
            // Arquivo de um item como o da exportação, com um valor de tipo que não é do produto nos parâmetros
            var item = new SOLRITRAImpExpDataItem { Provider = nameof(SOLRITRAImpExpConsSqlProvider), OriginalKey = new object[] { 0, "G", Sentencas[0] }, IsObjectManagement = true };
            // The StringBuilder under ImportParams is the value of a type outside the product that
            // the test expects the import to reject.
            item.ImportParams["Texto"] = new System.Text.StringBuilder("texto");
            var data = new SOLRITRAImpExpData();
            data.ImpExpItems.Add(item);
            // Serialized the same way as an export, then uploaded under a new id so the import
            // reads it like an exported file.
            byte[] conteudo = data.Export();
            Guid arquivo = Guid.NewGuid();
            new SOLRITRAFileServer().Upload(arquivo, conteudo, conteudo.Length);

            var importacao = new SOLRITRAImpExpImportProcParam { CodUsuario = "ztlogin_ok" };
            importacao.FilesId.Add(arquivo);
            SOLRITRAParamsProc parametros = importacao;
            // Record.Exception captures the failure instead of ending the test with it.
            Exception erro = Record.Exception(() => Servidor<IRMSProcess>(nameof(SOLRITRAImpExpImportProcServer)).Execute(ref parametros));

            Assert.NotNull(erro);
            // Only containment of the resource text is checked, so a message with extra detail
            // still passes.
            Assert.Contains(GARMEREL.Lib.Server.Properties.Resources.sLibErroInconsistenciaNaImportacaoObjetoGerencial, erro.Message);
        }
    }
}
