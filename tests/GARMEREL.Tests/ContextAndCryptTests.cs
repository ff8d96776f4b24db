/*
 * Checks password hashes, the claims on CorporePrincipal, how context variables are replaced in
 * filter SQL, the alias read from the context principal, the cache isolation key per database, and
 * encryption with code keys or an installation key. Several tests change process-wide state
 * through SOLRITRAContextManager, Thread.CurrentPrincipal or Settings.Default. Dispose clears the
 * context data and restores the principal captured when the instance was created. The encryption
 * test resets its own settings adapter in a finally block.
 */
using System;
using System.Threading;
using GARMEREL.Lib;
using GARMEREL.Lib.Cache;
using GARMEREL.Lib.ConfigOptions;
using GARMEREL.Lib.Criptografia;
using Xunit;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Senha (BCrypt) no login, claims do principal,
    /// variáveis de contexto dos filtros, alias sem principal, isolamento de cache por banco e criptografia por chave de código.
    /// </summary>
    public class ContextAndCryptTests : IDisposable
    {
        /// <summary>
        /// Captured for each test instance, so Dispose can put it back after a test has created
        /// context data.
        /// </summary>
        private readonly System.Security.Principal.IPrincipal _principalOriginal = Thread.CurrentPrincipal;

        public void Dispose()
        {
            SOLRITRAContextManager.SetContextData(null);
            Thread.CurrentPrincipal = _principalOriginal;
        }

        #region Senha
        [Fact]
        public void CheckPassword_HashBcryptConfereASenhaERecusaOutra()
        {
            // Como o login grava: o algoritmo definido gera o hash; como o login confere: SOLRITRACriptografia.CheckPassword.
            SOLRITRAHashAlgorithmParams parametros = SOLRITRAHashAlgorithmParamsFactory.New(RMHashAlgorithmName.Bcrypt, null);
            string hash = SOLRITRAHashAlgorithmFactory.New(parametros).GenerateHash("Senha@123");

            // The algorithm is expected to be recognised from the hash string alone, the same
            // string that CheckPassword receives.
            Assert.Equal(RMHashAlgorithmName.Bcrypt, SOLRITRAHashAlgorithmParamsFactory.DiscoveryAlgorithm(hash));
            var cripto = new SOLRITRACriptografia();
            Assert.True(cripto.CheckPassword(hash, "Senha@123"));
            Assert.False(cripto.CheckPassword(hash, "Senha@124"));
        }

        [Fact]
        public void CheckPassword_HashRMConfereASenhaERecusaOutraEVazio()
        {
            string hash = new SOLRITRAHashRMService(new SOLRITRAHashRMParams()).GenerateHash("SENHA123");
            var cripto = new SOLRITRACriptografia();

            Assert.True(cripto.CheckPassword(hash, "SENHA123"));
            Assert.False(cripto.CheckPassword(hash, "SENHA124"));
            // An empty stored hash must not match any password.
            Assert.False(cripto.CheckPassword(string.Empty, "SENHA123"));
        }
        #endregion

        #region Principal
        [Fact]
        public void Principal_ClaimIncluidaVoltaNaLeituraETrocaOValor()
        {
            var principal = new CorporePrincipal(new CorporeIdentity("mestre"));

            principal.AddOrUpdateClaim(SOLRITRAClaimTypes.HostName, "srv01");
            Assert.Equal("srv01", principal.GetClaimValue(SOLRITRAClaimTypes.HostName));
            // The HostName property is expected to read the same claim, so both are checked after
            // every write.
            Assert.Equal("srv01", principal.HostName);

            principal.AddOrUpdateClaim(SOLRITRAClaimTypes.HostName, "srv02");
            Assert.Equal("srv02", principal.GetClaimValue(SOLRITRAClaimTypes.HostName));
            Assert.Equal("srv02", principal.HostName);

            // Passing null must leave the claim with no readable value.
            principal.AddOrUpdateClaim(SOLRITRAClaimTypes.HostName, null);
            Assert.Null(principal.GetClaimValue(SOLRITRAClaimTypes.HostName));
        }

        [Fact]
        public void AliasSemPrincipal_VemDoPrincipalDoContextoQuandoHa()
        {
            // The alias passed here, CorporeRM_QA, is what GetCurrentAliasWithoutPrincipal must
            // return once context data exists.
            SOLRITRAContextManager.CreateContextData("mestre", "CorporeRM_QA", "Data Source=srv;Initial Catalog=QA", "SqlClient", "host", false, false);

            Assert.Equal("CorporeRM_QA", SOLRITRAUtils.GetCurrentAliasWithoutPrincipal());
        }
        #endregion

        #region Filtros
        [Fact]
        public void ResolveFilterContextVars_TrocaAsVariaveisPelosValoresDoContexto()
        {
            var context = new SOLRITRAContext { CodColigada = 3, CodUsuario = "d'avila", CodSistema = "G" };

            // :$CODCOLIGADA becomes 3 with its colon removed, and $CODUSUARIO becomes a quoted
            // value with the apostrophe doubled, d''avila. $CODUSUARIOX stays as it is, so only
            // whole variable names are replaced.
            string sql = SOLRITRAUtils.ResolveFilterContextVars(
                "GFILIAL.CODCOLIGADA = :$CODCOLIGADA AND USR = $CODUSUARIO AND X = $CODUSUARIOX", context);

            Assert.Equal("GFILIAL.CODCOLIGADA = 3 AND USR = 'd''avila' AND X = $CODUSUARIOX", sql);
        }

        [Fact]
        public void ResolveFilterContextVars_SemVariavelVoltaComoEsta()
        {
            var context = new SOLRITRAContext { CodColigada = 3 };

            Assert.Equal("CODCOLIGADA = 1", SOLRITRAUtils.ResolveFilterContextVars("CODCOLIGADA = 1", context));
            // Text without variables comes back unchanged, and null comes back as null.
            Assert.Null(SOLRITRAUtils.ResolveFilterContextVars(null, context));
        }
        #endregion

        #region Cache e criptografia
        [Fact]
        public void CacheIsolatedByDataBase_BancosDiferentesTemChavesDiferentes()
        {
            SOLRITRAContextManager.CreateContextData("mestre", "A", "Data Source=srv;Initial Catalog=BANCO_A;User Id=rm", "SqlClient", "host", false, false);
            string chaveA = CacheIsolation.GetIsolationKey(CacheIsolation.IsolatedByDataBase);
            // The expected key is the database id of the connection string without User Id,
            // followed by a slash.
            Assert.Equal(CacheService.GetDataBaseId("Data Source=srv;Initial Catalog=BANCO_A") + "/", chaveA);

            SOLRITRAContextManager.CreateContextData("mestre", "B", "Data Source=srv;Initial Catalog=BANCO_B;User Id=rm", "SqlClient", "host", false, false);
            // Only the catalog differs between the two contexts, and that alone must produce a
            // different key.
            Assert.NotEqual(chaveA, CacheIsolation.GetIsolationKey(CacheIsolation.IsolatedByDataBase));
        }

        [Fact]
        public void CryptKeyCode_DecifraComAMesmaChaveERecusaOutra()
        {
            // One service uses code key chave-1 and the other the fixed code key. Each decrypts
            // its own output, and the fixed one must refuse text from chave-1.
            IRMSCryptService comChave = SOLRITRACryptFactory.New(new SOLRITRACryptParams(CryptType.KeyCodeFixed, "chave-1"));
            IRMSCryptService chaveFixa = SOLRITRACryptFactory.New(new SOLRITRACryptParams(CryptType.KeyCodeFixed));

            string cifrado = comChave.Encrypt("segredo");
            Assert.NotEqual("segredo", cifrado);
            Assert.Equal("segredo", comChave.Decrypt(cifrado));
            Assert.Throws<SOLRITRAApplicationException>(() => chaveFixa.Decrypt(cifrado));
            Assert.Equal("segredo", chaveFixa.Decrypt(chaveFixa.Encrypt("segredo")));

            // Com a chave da instalação (CRYPTKEY), o login do banco não fica com a chave fixa do código
            var cripto = new SOLRITRACriptografia();
            // Encrypted before the installation key is registered, so this text uses the code key.
            string doCodigo = cripto.EncryptCorporeLogin("garmerel");
            var configuracao = new ChaveDaInstalacao { Chave = "chave-da-instalacao" };
            // Once the adapter answers CRYPTKEY, EncryptCorporeLogin uses that key. Decrypt with
            // it must restore the login, and DecryptCorporeLogin must refuse the earlier code-key
            // text.
            Settings.Default.RegisterAdapter(configuracao);
            try
            {
                Assert.Equal("garmerel", cripto.Decrypt(cripto.EncryptCorporeLogin("garmerel"), "chave-da-instalacao"));
                Assert.Throws<SOLRITRAApplicationException>(() => cripto.DecryptCorporeLogin(doCodigo));
            }
            finally
            {
                // Clearing Chave before registering the adapter again makes CRYPTKEY read as null
                // for the tests that run later.
                configuracao.Chave = null;
                Settings.Default.RegisterAdapter(configuracao); // descarta o valor já lido
            }
        }

        /// <summary>
        /// Answers only CRYPTKEY, with whatever Chave holds at the time; the field is mutable so
        /// the test can clear it afterwards.
        /// </summary>
        private class ChaveDaInstalacao : ISettingsAdapter
        {
            public string Chave;

            public void RegisterSetting(object data)
            {
            }

            public object GetValue(string key)
            {
                return key == RMSCONFIGOPTIONSENUM.CRYPTKEY.ToString() ? Chave : null;
            }

            public string[] All
            {
                get { return new string[0]; }
            }
        }
        #endregion
    }
}
