/*
 * Integration tests for several product servers, which run against MariaDB in the context of the
 * user ztjobsa. xUnit creates a new instance for each test, so the constructor builds the broker,
 * enters that user's context and seeds the parameters before every test, and Dispose clears the
 * context afterwards. Most tests delete and re-insert their own rows through a fresh IDbServices,
 * call the server under test through a new instance, and then read the stored data back directly.
 * Covered areas are CRC integrity, MDI layout and action usage, last user context, filters, the
 * message chat and password rehashing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.CrcBase;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Integridade por CRC, MDI, contexto do usuário, filtros, chat de mensagens e hash das senhas no MariaDB, pelos servidores do produto no contexto de um usuário
    /// do alias CorporeRM (tabelas em db/40_jobtests_a.sql).
    /// </summary>
    public class JobsATests : IDisposable
    {
        /// <summary>
        /// Used as user code for the server calls and as the key for the rows the tests delete and
        /// insert.
        /// </summary>
        private const string Usuario = "ztjobsa";
        /// <summary>
        /// Audit columns appended to hand-written inserts; Valores supplies them in the same order,
        /// with 'teste' for both users and $DATE for both timestamps.
        /// </summary>
        private const string Controle = "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON";
        private const string Valores = "'teste', $DATE, 'teste', $DATE";

        public JobsATests()
        {
            CriticalLogTests.MontaBroker();
            CriticalLogTests.EntraNoContexto(Usuario);
            // Seeding makes company 1 active for the user context entered above.
            using (IDbServices dbs = NovoDbs())
                LoginServerFixture.SemearParametros(dbs);   // coligada 1 ativa (contexto do usuário)
        }

        public void Dispose()
        {
            // Leaves no user context behind for the next test on the thread.
            SOLRITRAContextManager.SetContextData(null);
        }

        private static IDbServices NovoDbs()
        {
            return SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        }

        #region Integridade por CRC

        /// <summary>
        /// The row must first pass the check when its CONTROLE holds a freshly computed CRC. It
        /// must then fail after a direct update to PERMISSOES leaves that CRC unchanged.
        /// </summary>
        [Fact]
        public void CrcAutzMenu_LinhaEditadaAMaoNaoConfereMais()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GAUTZMENU WHERE CODPERFIL = 'ZTJOBSA'");
                dbs.QueryExec("INSERT INTO GAUTZMENU (CODSISTEMA, CODPERFIL, TAGMENU, PERMISSOES, " + Controle + ") VALUES ('G', 'ZTJOBSA', 77, 'SN', " + Valores + ")");
                var crc = new SOLRITRACrcSecurity();
                crc.SetDbServices(dbs);
                // The row is read back after the insert, so the CRC is computed over the values as
                // stored.
                DataRow row = dbs.QuerySelect("GAUTZMENU", "SELECT * FROM GAUTZMENU WHERE CODPERFIL = 'ZTJOBSA'").Rows[0];
                // Stores the computed CRC in CONTROLE, which is what CheckCRCAutzMenu compares
                // against.
                dbs.QueryExec("UPDATE GAUTZMENU SET CONTROLE = :1, RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE WHERE CODPERFIL = 'ZTJOBSA'", crc.CalcCRCAutzMenu(row));
            }

            // Each check uses a new server instance.
            using (var server = new SOLRITRACheckCRCWin32Server())
                Assert.True(server.CheckCRCAutzMenu("77", "ZTJOBSA", "G"));

            // Alguém dá a permissão direto no banco, sem refazer o CRC
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("UPDATE GAUTZMENU SET PERMISSOES = 'SS', RECMODIFIEDBY = 'teste', RECMODIFIEDON = $DATE WHERE CODPERFIL = 'ZTJOBSA'");

            using (var server = new SOLRITRACheckCRCWin32Server())
                Assert.False(server.CheckCRCAutzMenu("77", "ZTJOBSA", "G"));

            // Removes the test profile so later runs start without it.
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("DELETE FROM GAUTZMENU WHERE CODPERFIL = 'ZTJOBSA'");
        }

        #endregion

        #region MDI

        [Fact]
        public void Mdi_LayoutGravadoELidoDeVolta()
        {
            // A random 16-byte value, so a match cannot come from an earlier run.
            byte[] layout = Guid.NewGuid().ToByteArray();
            using (var server = new RMMdiServer())
            {
                // Saving twice under the same key checks that the second call replaces the first;
                // the read below expects only the later layout.
                server.SaveMDIInfo(Usuario, "Layout", new byte[] { 1 });
                server.SaveMDIInfo(Usuario, "Layout", layout);
            }

            using (var server = new RMMdiServer())
                Assert.Equal(layout, server.GetMDIInfo(Usuario, "Layout"));
        }

        [Fact]
        public void Mdi_UsoDaAcaoRegistradoApareceNasPreferenciasDoUsuario()
        {
            using (IDbServices dbs = NovoDbs())
            {
                // Both usage tables are cleared for the user, so the access count starts from
                // zero.
                dbs.QueryExec("DELETE FROM GUSRACTIONEXEC WHERE CODUSUARIO = :1", Usuario);
                dbs.QueryExec("DELETE FROM GUSRACTIONPREF WHERE CODUSUARIO = :1", Usuario);
            }

            using (var server = new SOLRITRAUserActionPrefServer())
            {
                // The first call carries a "?modo=1" suffix and the second does not, yet the test
                // expects a single preference row with ACTIONID "GlbActionJobsA".
                server.LogActionExecution(1, Usuario, "GlbActionJobsA?modo=1");
                // Keeps the two executions more than a second apart.
                System.Threading.Thread.Sleep(1100);
                server.LogActionExecution(1, Usuario, "GlbActionJobsA");

                DataRow acao = (DataRow)Assert.Single(server.GetUserActionPref(Usuario, false).Rows);
                Assert.Equal("GlbActionJobsA", acao["ACTIONID"]);
                // Two logged executions give NUMEROACESSOS 2, a filled PENULTIMOACESSO and an
                // empty ANTEPENULTIMOACESSO.
                Assert.Equal(2, Convert.ToInt32(acao["NUMEROACESSOS"]));
                Assert.NotEqual(DBNull.Value, acao["PENULTIMOACESSO"]);
                Assert.Equal(DBNull.Value, acao["ANTEPENULTIMOACESSO"]);
            }
        }

        #endregion

        #region Contexto do usuário

        [Fact]
        public void Contexto_UltimoContextoGravadoELidoDeVolta()
        {
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GPERMIS WHERE CODUSUARIO = :1", Usuario);
                // The GPERMIS row for company 1 is what GetFirstAllowedCol is expected to return
                // below.
                dbs.QueryExec("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR, " + Controle + ") VALUES (1, 'G', :1, 0, " + Valores + ")", Usuario);
            }

            using (var server = new SOLRITRAContextServer())
            {
                server.SetLastContext(new SOLRITRAContext { CodUsuario = Usuario, CodColigada = 1, CodSistema = "G", CodFilial = 2, ChapaFuncionario = "0042" });
                // The second save is expected to replace the first, so the read returns branch 3
                // and registration number "0043".
                server.SetLastContext(new SOLRITRAContext { CodUsuario = Usuario, CodColigada = 1, CodSistema = "G", CodFilial = 3, ChapaFuncionario = "0043" });
            }

            using (var server = new SOLRITRAContextServer())
            {
                SOLRITRAContext lido = server.GetLastContext(Usuario);
                Assert.Equal(1, lido.CodColigada);
                Assert.Equal(3, lido.CodFilial);
                Assert.Equal("0043", lido.ChapaFuncionario);
                // Only the user code is set here; the answer comes from the GPERMIS row inserted
                // above.
                Assert.Equal(1, server.GetFirstAllowedCol(new SOLRITRAContext { CodUsuario = Usuario }));
            }
        }

        #endregion

        #region Filtros

        [Fact]
        public void Filtro_SalvoELidoPeloSeuUsuarioENaoPorOutro()
        {
            // Clears earlier test filters for the table, so exactly one filter is expected
            // afterwards.
            using (IDbServices dbs = NovoDbs())
                dbs.QueryExec("DELETE FROM GFILTROS WHERE CODCOLIGADA = 1 AND TABELA = 'ZTJOBSA'");

            // A unique description, so the assertion cannot match a leftover row.
            string descricao = "Filtro " + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var server = new SOLRITRAFilterServer())
            {
                // O cliente parte da estrutura que a leitura devolve (filtro 0: tabelas vazias)
                DataSet filtro = server.ReadFilter(1, 0);
                // The values are positional and must follow the column order of the GFILTROS table
                // that ReadFilter returned.
                filtro.Tables["GFILTROS"].Rows.Add(1, 0, "G", "ztjobsa", descricao, "<config/>", Usuario, "NET", 0, 0, null, null);
                // The DataSet is passed by ref, so SaveFilter may hand back a different instance.
                server.SaveFilter(ref filtro);
            }

            using (var server = new SOLRITRAFilterServer())
            {
                DataTable meus = server.ReadFilterList(1, "G", "ztjobsa", Usuario);
                Assert.Equal(descricao, Convert.ToString(((DataRow)Assert.Single(meus.Rows))["DESCRICAO"]));
                // The same table listed for another user must return no rows.
                Assert.Empty(server.ReadFilterList(1, "G", "ztjobsa", "outrousuario").Rows);
            }
        }

        [Fact]
        public void FiltroDoUsuario_EntraNoWhereEOResto_DaConsultaFica()
        {
            // Filtro 99013 do usuário na tabela GUSUARIO: só o próprio usuário
            using (IDbServices dbs = NovoDbs())
            {
                // Deletes go child first (user link, conditions, filter) and inserts go parent
                // first.
                dbs.QueryExec("DELETE FROM GFILTROUSUARIO WHERE CODCOLIGADA = 1 AND CODUSUARIO = :1", Usuario);
                dbs.QueryExec("DELETE FROM GCONDICAO WHERE CODCOLIGADA = 1 AND IDFILTRO = 99013");
                dbs.QueryExec("DELETE FROM GFILTROS WHERE CODCOLIGADA = 1 AND ID = 99013");
                dbs.QueryExec("INSERT INTO GFILTROS (CODCOLIGADA, ID, CODAPLICACAO, TABELA, DESCRICAO, CODUSUARIO, " + Controle + ") " +
                              "VALUES (1, 99013, 'G', 'GUSUARIO', 'Só o usuário', :1, " + Valores + ")", Usuario);
                dbs.QueryExec("INSERT INTO GCONDICAO (CODCOLIGADA, IDFILTRO, ID, CAMPO, OPERADOR, VALOR, ORDEM, " + Controle + ") " +
                              "VALUES (1, 99013, 1, 'CODUSUARIO', '=', :1, 1, " + Valores + ")", Usuario);
                dbs.QueryExec("INSERT INTO GFILTROUSUARIO (CODCOLIGADA, CODUSUARIO, TABELA, IDFILTRO, " + Controle + ") " +
                              "VALUES (1, :1, 'GUSUARIO', 99013, " + Valores + ")", Usuario);

                DataTable tabela = new DataTable("GUSUARIO");
                tabela.Columns.Add("CODUSUARIO", typeof(string));
                string sql = SOLRITRAUserFilter.AddFilter(dbs, 1, "G", Usuario, tabela,
                    "SELECT CODUSUARIO FROM GUSUARIO /*WHERE*/ ORDER BY CODUSUARIO");

                Assert.Contains("WHERE", sql);
                Assert.EndsWith("ORDER BY CODUSUARIO", sql.TrimEnd());
            }
        }

        #endregion

        #region Chat de mensagens

        [Fact]
        public void Chat_MensagemEnviadaAoUsuarioELidaPorEle()
        {
            // A GUID in the text makes the message unique, so the single-match assertion does not
            // depend on older messages.
            string texto = "Olá " + Guid.NewGuid();
            // Queries start one second early so that a message stamped in the same second is still
            // included.
            DateTime antes = DateTime.Now.AddSeconds(-1);
            using (var server = new SOLRITRAMessageChatServer())
                server.PostMessageToUser("mestre", Usuario, texto);

            using (var server = new SOLRITRAMessageChatServer())
            {
                SOLRITRAMessageChatEntry mensagem = Assert.Single(server.QueryMessages(Usuario, antes), m => m.MessageText == texto);
                // Another user must not see the message.
                Assert.DoesNotContain(server.QueryMessages("outrousuario", antes), m => m.MessageText == texto);
                server.MarkMessageAsRead(Usuario, mensagem.CodMessage);

                // O que o executor relê do banco para refazer o cache
                DataRow gravada = Assert.Single(server.QueryDbMessages(antes).Select("CODMESSAGE = " + mensagem.CodMessage));
                Assert.Equal(Usuario, gravada["CODUSUARIOTO"]);
                Assert.NotEqual(DBNull.Value, gravada["DATEREAD"]);
            }
        }

        [Fact]
        public void Chat_MensagemGravadaAntesDaPartidaLidaEArquivadaSemCache()
        {
            // Mensagem que já estava no banco quando o Host subiu: o destinatário não tem nada no cache
            const string destino = "ztchatsemcache";
            // A code from 990000 to 999998, picked at random to avoid earlier rows; the delete
            // also clears any row already holding it.
            int codigo = 990000 + new Random().Next(9999);
            using (IDbServices dbs = NovoDbs())
            {
                dbs.QueryExec("DELETE FROM GMESSAGECHAT WHERE CODUSUARIOTO = :1 OR CODMESSAGE = :2", destino, codigo);
                dbs.QueryExec("INSERT INTO GMESSAGECHAT (CODMESSAGE, MESSAGETEXT, MESSAGEDATE, CODUSUARIOSENDER, CODUSUARIOTO, PUSHTOCLIENT, " + Controle + ") " +
                              "VALUES (:1, 'Olá', $DATE, 'mestre', :2, 1, " + Valores + ")", codigo, destino);
            }

            using (var server = new SOLRITRAMessageChatServer())
            {
                server.MarkMessageAsRead(destino, codigo);
                server.ArchiveMessage(destino, codigo);
                // With an empty profile list, the expected user count is zero.
                Assert.Equal(0, server.GetUsersCount(new List<GARMEREL.Lib.Interfaces.Server.SOLRITRAMessageChatProfile>()));
            }

            // The default of -1 applies when the row is missing, and it fails the assertion; a
            // stored 0 means PUSHTOCLIENT was cleared by the calls above.
            using (IDbServices dbs = NovoDbs())
                Assert.Equal(0, Convert.ToInt32(dbs.QueryValue(-1, "SELECT PUSHTOCLIENT FROM GMESSAGECHAT WHERE CODMESSAGE = :1", codigo)));
        }

        #endregion

        #region Hash das senhas

        [Fact]
        public void Hash_ComParametroDoNovoHash_SenhaMD5PassaASHA512()
        {
            const string senha = "Senha#123";
            using (IDbServices dbs = NovoDbs())
            {
                var hash = new SOLRITRAHashModule();
                dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO = :1", Usuario);
                // The stored password is an MD5 hash, which is what UpdateHash should replace.
                dbs.QueryExec("INSERT INTO GUSUARIO (CODUSUARIO, NOME, SENHA, STATUS, " + Controle + ") VALUES (:1, 'Jobs A', :2, 1, " + Valores + ")",
                    Usuario, hash.GeneratePassword(senha, RMHashAlgorithmName.HASH_MD5));
                dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = 98");
                // System parameter 98, NOVOHASH set to 1, turns on the new hash for this test
                // only; finally deletes it even if an assertion fails.
                dbs.QueryExec("INSERT INTO GPARAMETROSSISTEMA (ID, CODIGO, VALOR, TIPO, " + Controle + ") VALUES (98, 'NOVOHASH', '1', 'B', " + Valores + ")");
                try
                {
                    DataTable usuario = dbs.QuerySelect("GUSUARIO", "SELECT * FROM GUSUARIO WHERE CODUSUARIO = :1", Usuario);
                    using (var server = new SOLRITRAHashServer())
                        Assert.True(server.UpdateHash(usuario.Rows[0], senha));

                    string gravada = Convert.ToString(dbs.QueryValue(null, "SELECT SENHA FROM GUSUARIO WHERE CODUSUARIO = :1", Usuario));
                    // The algorithm is read back from the stored hash itself and must now be
                    // SHA512, and the original password must still verify against it.
                    Assert.Equal(RMHashAlgorithmName.HASH_SHA512, SOLRITRAHashAlgorithmParamsFactory.DiscoveryAlgorithm(gravada));
                    Assert.True(hash.CheckPassword(gravada, senha));
                }
                finally
                {
                    dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = 98");
                }
            }
        }

        #endregion
    }
}
