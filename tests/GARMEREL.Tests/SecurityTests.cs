/*
 * Exercises the security helpers with no database: the password hash, the keyed encrypt and
 * decrypt pair, the connection-string round trip, the anti-XSS input cleaner and the
 * resource-backed caption of the server info attribute. Each test builds its own objects, so the
 * tests share no state and need no call order.
 */
using System;
using System.Linq;
using GARMEREL.Lib;
using GARMEREL.Lib.Criptografia;
using Xunit;
using ServerResources = GARMEREL.Lib.Server.Properties.Resources;

namespace GARMEREL.Tests
{
    /// <summary>
    /// Segurança: hash de senha, criptografia, proteção anti-XSS e atributo de informação do servidor.
    /// </summary>
    public class SecurityTests
    {
        [Fact]
        public void HashRM_ConfereASenhaERecusaOutra()
        {
            IRMSHashAlgorithm rm = new SOLRITRAHashRMService(new SOLRITRAHashRMParams());
            string hash = rm.GenerateHash("SENHA123");

            // The hash of this password is expected to be eight characters long. Verification
            // checks a password against the stored hash, so a one-character change must fail.
            Assert.Equal(8, hash.Length);
            Assert.True(rm.VerifyHash("SENHA123", hash));
            Assert.False(rm.VerifyHash("SENHA124", hash));
        }

        [Fact]
        public void Criptografia_DecifraComAMesmaChaveERecusaOutra()
        {
            var cripto = new SOLRITRACriptografia();
            string cifrado = cripto.Encripty("senha do LDAP", "LDAP");

            Assert.NotEqual("senha do LDAP", cifrado);
            Assert.Equal("senha do LDAP", cripto.Decrypt(cifrado, "LDAP"));
            // Decrypting with a different key name than the one used to encrypt must raise
            // SOLRITRAApplicationException rather than return some other text.
            Assert.Throws<SOLRITRAApplicationException>(() => cripto.Decrypt(cifrado, "RMFLUIG"));
        }

        [Fact]
        public void Criptografia_StringDeConexaoJaDecifradaVoltaComoEsta()
        {
            // SOLRITRAConsSQLExecServer decifra de novo a string que GetSentencaSQLConnStr já decifrou.
            var cripto = new SOLRITRACriptografia();
            string conexao = "System.Data.SqlClient" + Environment.NewLine + "Data Source=srv;Initial Catalog=base;User Id=rm;Password=x";

            string decifrada = cripto.GetDecryptedConnectionString(cripto.EncryptCorporeLogin(conexao));

            Assert.Equal(conexao, decifrada);
            // A connection string that is already plain must come back unchanged from
            // GetDecryptedConnectionString. The double decryption described above depends on this.
            Assert.Equal(conexao, cripto.GetDecryptedConnectionString(decifrada));
        }

        [Fact]
        public void AntiXss_RetiraScriptEEventosEMantemOResto()
        {
            // The string nests a script tag inside a broken one, so removing the inner tag leaves
            // a new outer script that must also go. The onclick attribute is stripped, while the
            // bare "<" in "a < b" is text and stays. The second entry is an int, not a string.
            object[] entradas = { "<p onclick=\"roubar()\">Olá</p><scr<script>x</script>ipt>alert(1)</script> a < b", 10 };

            object[] limpas = SOLRITRAAntiXssProtection.CleanInputs(entradas, false).ToArray();

            Assert.Equal("<p>Olá</p> a < b", limpas[0]);
            // Assert.Same shows that a non-string entry is returned as the same object, not
            // converted.
            Assert.Same(entradas[1], limpas[1]);
        }

        [SOLRITRAServerInfo(typeof(ServerResources), "SLibSOLRITRARecoverPassCorpore", "G")]
        private class ServidorComTituloDoRecurso
        {
        }

        [Fact]
        public void ServerInfo_TituloVemDoRecurso()
        {
            SOLRITRAServerInfoAttribute info = SOLRITRAServerInfoAttribute.GetInstanceAttribute(typeof(ServidorComTituloDoRecurso));

            Assert.Equal(ServerResources.SLibSOLRITRARecoverPassCorpore, info.Caption);
            Assert.Equal("G", info.Module);
        }
    }
}
