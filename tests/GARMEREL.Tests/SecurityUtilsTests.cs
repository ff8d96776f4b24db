/*
 * Tests security utilities against MariaDB. xUnit builds a new instance for each test, so the
 * constructor seeds a user, GPERMIS rows, two profiles and GAUTZTAB column rules every time, and
 * Dispose removes them through Limpa and restores the thread principal. Modulo<T> hands each
 * module the instance's one IDbServices, so modules read the seeded rows through the same
 * connection. The field tests call ReadSecurityData on a DataTable before ApplySecurity runs for
 * reading and then for writing. A second class calls the Host on port 18051, logging in first and
 * storing the returned context.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;
using GARMEREL.Lib.Server.FieldLevelSecurity;
using GARMEREL.Lib.Update;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Utilidades de segurança no MariaDB: supervisor (GPERMIS), segurança de campos dos perfis (GAUTZTAB),
    /// repositório de imagens (GIMAGEM) e parâmetro de sistema com valor padrão (GPARAMETROSSISTEMA).
    /// </summary>
    public class SecurityUtilsTests : IDisposable
    {
        /// <summary>
        /// The CODUSUARIO of every seeded user row, which lets Limpa delete them all by this one
        /// value.
        /// </summary>
        private const string Usuario = "ZSECUTIL";
        /// <summary>
        /// Shared by the seeding, by every module from Modulo&lt;T&gt; and by Limpa, and disposed
        /// in Dispose.
        /// </summary>
        private readonly IDbServices _dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        /// <summary>
        /// Kept so that Dispose can put back the principal replaced in SegurancaDeCampos; otherwise
        /// later tests on this thread would run as ZSECUTIL.
        /// </summary>
        private readonly System.Security.Principal.IPrincipal _principalOriginal = Thread.CurrentPrincipal;

        public SecurityUtilsTests()
        {
            // Dados de apoio gravados sem as colunas de controle; o código testado grava com elas
            _dbs.SkipControlColumns = true;
            // Clears rows left by an earlier run that stopped before Dispose, so the inserts below
            // start from nothing.
            Limpa();
            _dbs.QueryExec("INSERT INTO GUSUARIO (CODUSUARIO, NOME, STATUS) VALUES (:1, 'Teste de segurança', 1)", Usuario);
            // Supervisor do sistema G só na coligada 1; com o perfil ZRH (ativo) e ZVER (inativo) no sistema P da coligada 1
            _dbs.QueryExec("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR) VALUES (1, 'G', :1, 1)", Usuario);
            // SUPERVISOR 0 in coligada 2 is what makes IsSupervisor("G", 2, ...) false.
            _dbs.QueryExec("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR) VALUES (2, 'G', :1, 0)", Usuario);
            // The only system P row has SUPERVISOR 0, so the user is supervisor of P in no
            // company.
            _dbs.QueryExec("INSERT INTO GPERMIS (CODCOLIGADA, CODSISTEMA, CODUSUARIO, SUPERVISOR) VALUES (1, 'P', :1, 0)", Usuario);
            // Both profiles are linked to the user in the same coligada and index, and only STATUS
            // differs, so a missing ZVER rule can come only from its inactive status.
            foreach (var perfil in new[] { new { Cod = "ZRH", Status = 1 }, new { Cod = "ZVER", Status = 0 } })
            {
                _dbs.QueryExec("INSERT INTO GPERFIL (CODSISTEMA, CODPERFIL, NOME, STATUS) VALUES ('P', :1, :2, :3)", perfil.Cod, perfil.Cod, perfil.Status);
                _dbs.QueryExec("INSERT INTO GUSRPERFIL (CODCOLIGADA, CODSISTEMA, CODUSUARIO, CODPERFIL, INDICE) VALUES (1, 'P', :1, :2, 0)", Usuario, perfil.Cod);
            }
            // ZRH esconde o salário e bloqueia a alteração do nome; ZVER (inativo) esconderia a seção
            _dbs.QueryExec("INSERT INTO GAUTZTAB (CODSISTEMA, CODPERFIL, TABELA, COLUNA, INDPODECONSULTAR, INDPODEALTERAR) VALUES ('P', 'ZRH', 'ZPFUNC', 'SALARIO', 'F', 'F')");
            // 'T' for viewing and 'F' for editing gives a restriction with DenyView false and
            // DenyEdit true.
            _dbs.QueryExec("INSERT INTO GAUTZTAB (CODSISTEMA, CODPERFIL, TABELA, COLUNA, INDPODECONSULTAR, INDPODEALTERAR) VALUES ('P', 'ZRH', 'ZPFUNC', 'NOME', 'T', 'F')");
            // This rule belongs to the inactive ZVER, so CODSECAO must not show among the user's
            // restrictions.
            _dbs.QueryExec("INSERT INTO GAUTZTAB (CODSISTEMA, CODPERFIL, TABELA, COLUNA, INDPODECONSULTAR, INDPODEALTERAR) VALUES ('P', 'ZVER', 'ZPFUNC', 'CODSECAO', 'F', 'F')");
            // Turned back on so the code under test writes its own rows with the control columns.
            _dbs.SkipControlColumns = false;
        }

        public void Dispose()
        {
            // Limpa runs in the same mode as it does in the constructor.
            _dbs.SkipControlColumns = true;
            Limpa();
            _dbs.Dispose();
            Thread.CurrentPrincipal = _principalOriginal;
        }

        private void Limpa()
        {
            // Rows that name a profile or the user are deleted before the GPERFIL and GUSUARIO
            // rows they refer to.
            _dbs.QueryExec("DELETE FROM GAUTZTAB WHERE CODPERFIL IN ('ZRH', 'ZVER')");
            _dbs.QueryExec("DELETE FROM GUSRPERFIL WHERE CODUSUARIO = :1", Usuario);
            _dbs.QueryExec("DELETE FROM GPERFIL WHERE CODPERFIL IN ('ZRH', 'ZVER')");
            _dbs.QueryExec("DELETE FROM GPERMIS WHERE CODUSUARIO = :1", Usuario);
            _dbs.QueryExec("DELETE FROM GUSUARIO WHERE CODUSUARIO = :1", Usuario);
        }

        /// <summary>
        /// Each call gives a new module that works on the shared connection, and so on the seeded
        /// rows.
        /// </summary>
        private T Modulo<T>() where T : SOLRITRAModule, new()
        {
            return new T { DBS = _dbs };
        }

        [Fact]
        public void Supervisor_SoNaColigadaESistemaDoGPERMIS()
        {
            // Como SOLRITRASecurityUtilsServer.IsSupervisor: o módulo com o banco do servidor
            SOLRITRASecurityUtilsMod modulo = Modulo<SOLRITRASecurityUtilsMod>();

            // Coligada 1 of system G has SUPERVISOR 1, so this is true; coligada 2 has 0, so the
            // next line is false.
            Assert.True(modulo.IsSupervisor("G", 1, Usuario));
            Assert.False(modulo.IsSupervisor("G", 2, Usuario));
            // True because of coligada 1; for P the only row has SUPERVISOR 0, so the next line is
            // false.
            Assert.True(modulo.IsSupervisorInSomeCompany("G", Usuario));
            Assert.False(modulo.IsSupervisorInSomeCompany("P", Usuario));
        }

        [Fact]
        public void SegurancaDeCampos_SoPerfilAtivoRestringe()
        {
            // The user's profiles are linked only in coligada 1, so the principal carries that
            // company.
            Thread.CurrentPrincipal = new CorporePrincipal(new CorporeIdentity(Usuario)) { CodColigada = 1 };

            // The filter keeps only the ZPFUNC rules, and sorting by column puts NOME at index 0
            // and SALARIO at index 1.
            var restricoes = Modulo<SOLRITRAFieldLevelSecurityModule>().GetPermisUsuario(Usuario, f => f.TableName == "ZPFUNC")
                .OrderBy(f => f.ColumnName).ToList();

            // CODSECAO is absent because its only rule comes from ZVER, whose STATUS is 0.
            Assert.Equal(new[] { "NOME", "SALARIO" }, restricoes.Select(f => f.ColumnName));
            Assert.False(restricoes[0].DenyView);
            Assert.True(restricoes[0].DenyEdit);
            Assert.True(restricoes[1].DenyView);
        }

        [Fact]
        public void CampoEscondido_SaiDaLeituraEAAlteracaoERecusada()
        {
            var ds = new DataSet();
            // The table name must match TABELA in GAUTZTAB for the ZRH rules to apply to it.
            DataTable funcionarios = ds.Tables.Add("ZPFUNC");
            funcionarios.Columns.Add("NOME", typeof(string));
            funcionarios.Columns.Add("SALARIO", typeof(decimal));
            funcionarios.Rows.Add("Ana", 5000m);
            // Leaves the row unchanged, so the writing step sees only the edits made after the
            // read.
            funcionarios.AcceptChanges();

            // Como SOLRITRAConsSQLExecServer.ApplySecurity: marca as colunas e aplica a leitura
            Modulo<SOLRITRASecurityUtilsMod>().ReadSecurityData(funcionarios, 1, Usuario);
            // SALARIO has DenyView, so reading empties it to DBNull, while NOME, which can be
            // viewed, keeps "Ana".
            SOLRITRAFieldsSecurity.Instance.ApplySecurity(ds, SecurityContext.Reading);

            Assert.Equal("Ana", funcionarios.Rows[0]["NOME"]);
            Assert.Equal(DBNull.Value, funcionarios.Rows[0]["SALARIO"]);

            // Writing a value into the hidden column is what the writing step refuses with an
            // exception.
            funcionarios.Rows[0]["SALARIO"] = 9000m;
            Assert.Throws<SOLRITRAFieldsSecurityException>(() => SOLRITRAFieldsSecurity.Instance.ApplySecurity(ds, SecurityContext.Writing));
        }

        [Fact]
        public void CampoEscondido_CadaLinhaVoltaComOSeuValorNaGravacao()
        {
            var ds = new DataSet();
            DataTable funcionarios = ds.Tables.Add("ZPFUNC");
            funcionarios.Columns.Add("NOME", typeof(string));
            funcionarios.Columns.Add("SALARIO", typeof(decimal));
            funcionarios.Rows.Add("Ana", 5000m);
            funcionarios.Rows.Add("Bia", 7000m);
            funcionarios.AcceptChanges();

            Modulo<SOLRITRASecurityUtilsMod>().ReadSecurityData(funcionarios, 1, Usuario);
            SOLRITRAFieldsSecurity.Instance.ApplySecurity(ds, SecurityContext.Reading);
            // Only NOME on the second row changes; SALARIO stays DBNull on both rows after the
            // read.
            funcionarios.Rows[1]["NOME"] = "Beatriz";
            SOLRITRAFieldsSecurity.Instance.ApplySecurity(ds, SecurityContext.Writing);

            // Writing puts back each row's own SALARIO, 5000 for Ana and 7000 for Bia, neither
            // left empty nor swapped between rows.
            Assert.Equal(new object[] { 5000m, 7000m }, funcionarios.Rows.Cast<DataRow>().Select(r => r["SALARIO"]));
        }

        [Fact]
        public void Imagem_AlteradaVoltaDoBancoEAMesmaNaoRegrava()
        {
            const int id = 990001;
            byte[] nova = { 0x89, 0x50, 0x4E, 0x47, 4, 5, 6 };
            // The row starts with other bytes and the hash 'antigo', so SetImage has to replace an
            // existing image.
            _dbs.SkipControlColumns = true;
            _dbs.QueryExec("DELETE FROM GIMAGEM WHERE ID = :1", id);
            _dbs.QueryExec("INSERT INTO GIMAGEM (ID, CODSISTEMA, IMAGEM, HASH) VALUES (:1, 'G', :2, 'antigo')", id, new byte[] { 1, 2, 3 });
            _dbs.SkipControlColumns = false;
            SOLRITRAImageModule modulo = Modulo<SOLRITRAImageModule>();
            try
            {
                SOLRITRAImageInfo gravada;
                // SetImage returns the id it wrote to and gives the stored info, whose hash the
                // read below must match.
                Assert.Equal(id, modulo.SetImage(nova, null, id, "G", out gravada));

                SOLRITRAImageInfo lida = modulo.GetImageInfo(id);
                Assert.Equal(nova, lida.Image);
                Assert.Equal(gravada.Hash, lida.Hash);

                SOLRITRAImageInfo regravada;
                // Sending the same bytes again writes nothing, which shows up as a null info.
                modulo.SetImage(nova, null, id, "G", out regravada);
                Assert.Null(regravada);
            }
            finally
            {
                // Runs even when an assertion fails, so the test row is always removed.
                modulo.RemoveImage(id);
            }
        }

        [Fact]
        public void ParametroDeSistema_SemValorNoBancoLeOPadrao()
        {
            const SystemParameters parametro = SystemParameters.IntervaloEmMinutosDePullingAoBancoHost;
            // Without a stored row, the parameter can only take the default passed below.
            _dbs.QueryExec("DELETE FROM GPARAMETROSSISTEMA WHERE ID = :1", (int)parametro);
            var manager = new SOLRITRASystemParamsManager(_dbs);

            // The 10 here is the default value that the asserts expect back.
            var lido = manager.GetParameter(parametro, typeof(int), "PULLINGHOST", SystemSourceParameters.SistemaDeMensagens, "Mensagens", "Intervalo", 10, false, false, false);

            Assert.Equal(10, Assert.IsType<SOLRITRASystemParameter<int>>(lido).Value);
            // The overload that takes only the parameter also yields 10 after the full call above.
            Assert.Equal(10, ((SOLRITRASystemParameter<int>)manager.GetParameter(parametro)).Value);
        }
    }

    /// <summary>
    /// Utilidades de segurança chamadas por um cliente contra o Host (WCF).
    /// </summary>
    [Collection("Host")]
    public class SecurityUtilsHostTests : IClassFixture<LoginServerFixture>, IDisposable
    {
        private const string Usuario = "ztlogin_email";
        /// <summary>
        /// The Host's port from App.config, not the port used by HostRestFixture.
        /// </summary>
        private static readonly SOLRITRAHostConnection Host = new SOLRITRAHostConnection("127.0.0.1", 18051);

        public void Dispose()
        {
            // Clears the context so the next test does not start logged in as this user.
            SOLRITRAContextManager.SetContextData(null);
        }

        private static T Servidor<T>(string id)
        {
            // The broker resolves the server by its interface and id against the Host connection.
            return (T)SOLRITRABroker.GetServerInstance(typeof(T), id, false, Host);
        }

        private static SOLRITRALoginErrorCode Login()
        {
            // Cleared first so the login call is not made under a previous context, and then
            // replaced by the context the login returns.
            SOLRITRAContextManager.SetContextData(null);
            SOLRITRALoginErrorCode codigo;
            string mensagem;
            SOLRITRAContextManager.SetContextData(Servidor<IRMSLoginServer>("SOLRITRALoginServer")
                .ExecuteWeb(LoginServerFixture.Alias, Usuario, LoginServerFixture.Senha, "127.0.0.1", out codigo, out mensagem));
            return codigo;
        }

        [Fact]
        public void EmailDoUsuario_AlteradoEOUsuarioContinuaEntrando()
        {
            Assert.Equal(SOLRITRALoginErrorCode.OK, Login());

            Servidor<IRMSSecurityUtilsServer>("SOLRITRASecurityUtilsServer").UpdateEmailUsuario(Usuario, "novo.email@exemplo.com");

            // O e-mail entra no CRC do usuário (CONTROLE): o login seguinte confere o CRC
            Assert.Equal(SOLRITRALoginErrorCode.OK, Login());
            // Reads the column straight from the database, apart from the server, to confirm the
            // new e-mail was stored.
            using (IDbServices dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString))
                Assert.Equal("novo.email@exemplo.com", dbs.QueryValue(string.Empty, "SELECT EMAIL FROM GUSUARIO WHERE CODUSUARIO = :1", Usuario));
        }
    }
}
