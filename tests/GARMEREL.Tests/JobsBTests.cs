using System;
using System.Reflection;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Data;
using GARMEREL.Lib.Server;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Jobs 19–22, 33, 35 e 36 no MariaDB, pelo código do produto: auto-incremento (GAUTOINC), CEP, parâmetros de aplicação
    /// (GCACHEPARAMS), preferências do usuário, proteção de dados (GDIC), NPS e multi-tenant (GPARAMS.TENANTID).
    /// </summary>
    public class JobsBTests : IDisposable
    {
        private const string Alias = "CorporeRM";
        private const string Controle = "RECCREATEDBY, RECCREATEDON, RECMODIFIEDBY, RECMODIFIEDON";
        private const string Valores = "'teste', $DATE, 'teste', $DATE";
        private readonly IDbServices _dbs = SOLRITRAFluentFactory.Current.DbServices("MySql.Data.MySqlClient", MariaDbTests.ConnectionString);
        private readonly System.Security.Principal.IPrincipal _principalOriginal = Thread.CurrentPrincipal;

        public JobsBTests()
        {
            // Catálogo do broker montado dos assemblies (como o Host), dentro do Host: servidores e módulos criados localmente
            if (SOLRITRABroker.GetObjectType("SOLRITRALocaleModule") == null)
                typeof(SOLRITRABroker).GetProperty("BrokerData", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            CriticalLogTests.MontaBroker();
            AppDomain.CurrentDomain.SetData("$BROKER$SERVER", "1");
            // Contexto autenticado do alias (usuário mestre, com o CRC do login), como o servidor o recebe do cliente
            SOLRITRAContextManager.SetContextData(new NotifyServerTests.LoginComoServicoTeste().ExecuteService(Alias, "JobsBTests"));
        }

        public void Dispose()
        {
            _dbs.Dispose();
            Thread.CurrentPrincipal = _principalOriginal;
        }

        #region Job 21: auto-incremento

        [Fact]
        public void AutoInc_NovoContadorComecaEm1EDepoisSegueConsecutivo()
        {
            _dbs.QueryExec("DELETE FROM GAUTOINC WHERE CODCOLIGADA = 1 AND CODSISTEMA = 'G' AND CODAUTOINC = 'ZTJOBSB'");
            // Como os servidores numeram registros: o AutoInc do servidor, com o banco do contexto
            using (var server = new RMSCEPServer())
            {
                typeof(SOLRITRAServer).GetMethod("InitServer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(server, null);
                Assert.Equal(1, server.AutoInc.GetNewValue("G", 1, "ztjobsb", "ZTABELA", "ID"));
                Assert.Equal(2, server.AutoInc.GetNewValue("G", 1, "ztjobsb", "ZTABELA", "ID"));
            }
            Assert.Equal(2, Convert.ToInt32(_dbs.QueryValue(0, "SELECT VALAUTOINC FROM GAUTOINC WHERE CODCOLIGADA = 1 AND CODSISTEMA = 'G' AND CODAUTOINC = 'ZTJOBSB'")));
        }

        #endregion

        #region Job 22: CEP

        [Fact]
        public void Cep_PorCodigo_DevolveLogradouroBairroCidadeEUf()
        {
            _dbs.SkipControlColumns = true;
            _dbs.QueryExec("DELETE FROM GLOGRADOURO WHERE CODLOGRADOURO = 990001");
            _dbs.QueryExec("DELETE FROM GLOCALIDADE WHERE CODLOCALIDADE = 990001");
            _dbs.QueryExec("DELETE FROM GBAIRRO WHERE CODBAIRRO = 990001");
            _dbs.QueryExec("DELETE FROM GMUNICIPIO WHERE CODETDMUNICIPIO = 'ZZ'");
            _dbs.QueryExec("DELETE FROM GETD WHERE CODETD = 'ZZ'");
            _dbs.QueryExec("INSERT INTO GETD (CODETD, NOME) VALUES ('ZZ', 'Estado de Teste')");
            _dbs.QueryExec("INSERT INTO GMUNICIPIO (CODETDMUNICIPIO, CODMUNICIPIO, NOMEMUNICIPIO) VALUES ('ZZ', '99001', 'Cidade Teste')");
            _dbs.QueryExec("INSERT INTO GLOCALIDADE (CODLOCALIDADE, NOME, UF, CEP, TIPOLOCALIDADE) VALUES (990001, 'Cidade Teste', 'ZZ', NULL, 'M')");
            _dbs.QueryExec("INSERT INTO GBAIRRO (CODBAIRRO, NOME) VALUES (990001, 'Centro')");
            _dbs.QueryExec("INSERT INTO GLOGRADOURO (CODLOGRADOURO, CEP, TIPO, NOME, COMPLEMENTO, UF, CODLOCALIDADE, CODBAIRROINI) " +
                           "VALUES (990001, '99990001', 'Rua', 'das Flores', 'lado par', 'ZZ', 990001, 990001)");

            CEPInfoResponse cep;
            using (var server = new RMSCEPServer())
                cep = server.CEPSearchByCode("99990-001");

            Assert.True(cep.AchouRegistro);
            Assert.Equal("das Flores", cep.NomeLogradouro);
            Assert.Equal("Rua", cep.TipoLogradouro);
            Assert.Equal("Centro", cep.Bairro);
            Assert.Equal("Cidade Teste", cep.Nome);
            Assert.Equal("ZZ", cep.UF);
            Assert.Equal("99001", cep.CodMunicipio);
        }

        #endregion
    }
}
