using System;
using System.Security.Cryptography;
using System.Text;
using GARMEREL.Lib.ConfigOptions;

namespace GARMEREL.Lib.Criptografia
{
    /// <summary>
    /// Criptografia dos textos guardados pela aplicação: senhas de parâmetros (LDAP, Fluig, e-mail…),
    /// login do banco de dados (GACESSO) e strings de conexão externas (GDBCONNECTION).
    /// O texto cifrado é AES-256 (CBC) com HMAC-SHA256, em Base64: IV, texto cifrado e HMAC.
    /// As duas chaves (AES e HMAC) derivam por PBKDF2 da chave informada ou, no login do banco e nas senhas de conexão,
    /// da chave da configuração CRYPTKEY (sem ela, da chave fixa do código).
    /// </summary>
    public class SOLRITRACriptografia
    {
        #region Constantes

        // Chave fixa do código: login do banco de dados e senhas de conexão, quando a configuração CRYPTKEY não é informada.
        private const string CHAVEFIXA = "GARMEREL.Lib.Criptografia.SOLRITRACriptografia/8d1f4c27-5b3e-4a96-9e0d-2c7a61f3b845";

        private const int ITERACOES = 10000;
        private const int TAMANHOCHAVE = 32;
        private const int TAMANHOIV = 16;
        private const int TAMANHOBLOCO = 16;
        private const int TAMANHOHMAC = 32;

        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("SOLRITRACriptografia.Salt");

        #endregion

        #region Métodos públicos

        /// <summary>
        /// Cifra o texto com a chave informada.
        /// </summary>
        /// <param name="text">Texto. Null ou vazio volta como está.</param>
        /// <param name="key">Chave.</param>
        public string Encripty(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            byte[] chaveAes, chaveHmac;
            DeriveKeys(key, out chaveAes, out chaveHmac);

            using (Aes aes = Aes.Create())
            {
                aes.Key = chaveAes;
                aes.GenerateIV();

                byte[] plano = Encoding.UTF8.GetBytes(text);
                byte[] cifrado;
                using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    cifrado = encryptor.TransformFinalBlock(plano, 0, plano.Length);

                byte[] dados = new byte[TAMANHOIV + cifrado.Length + TAMANHOHMAC];
                Buffer.BlockCopy(aes.IV, 0, dados, 0, TAMANHOIV);
                Buffer.BlockCopy(cifrado, 0, dados, TAMANHOIV, cifrado.Length);

                byte[] hmac = ComputeHmac(chaveHmac, dados, TAMANHOIV + cifrado.Length);
                Buffer.BlockCopy(hmac, 0, dados, TAMANHOIV + cifrado.Length, TAMANHOHMAC);

                return Convert.ToBase64String(dados);
            }
        }

        /// <summary>
        /// Decifra um texto cifrado por <see cref="Encripty"/> com a mesma chave.
        /// </summary>
        /// <param name="text">Texto cifrado. Null ou vazio volta como está.</param>
        /// <param name="key">Chave.</param>
        /// <exception cref="SOLRITRAApplicationException">O texto não foi cifrado com essa chave.</exception>
        public string Decrypt(string text, string key)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            string decifrado;
            if (!TryDecrypt(text, key, out decifrado))
                throw new SOLRITRAApplicationException("Não foi possível decriptar o texto: ele não foi criptografado com a chave informada.");

            return decifrado;
        }

        /// <summary>
        /// Cifra o usuário ou a senha do banco de dados (GACESSO) com a chave da instalação.
        /// </summary>
        public string EncryptCorporeLogin(string text)
        {
            return Encripty(text, ChaveDaInstalacao);
        }

        /// <summary>
        /// Decifra o usuário ou a senha do banco de dados (GACESSO).
        /// </summary>
        public string DecryptCorporeLogin(string text)
        {
            return Decrypt(text, ChaveDaInstalacao);
        }

        /// <summary>
        /// Decifra uma senha de conexão (servidor de e-mail, proxy…) cifrada com a chave da instalação.
        /// </summary>
        public string DecryptStringConn(string text)
        {
            return Decrypt(text, ChaveDaInstalacao);
        }

        /// <summary>
        /// Retorna a string de conexão decifrada. Uma string que não está cifrada volta como está,
        /// e por isso o método pode ser aplicado a uma string já decifrada.
        /// </summary>
        public string GetDecryptedConnectionString(string connectionString)
        {
            string decifrada;
            if (string.IsNullOrEmpty(connectionString) || !TryDecrypt(connectionString, ChaveDaInstalacao, out decifrada))
                return connectionString;

            return decifrada;
        }

        /// <summary>
        /// Confere a senha digitada com o hash gravado (GUSUARIO.SENHA). O algoritmo (RM ou BCrypt) é descoberto pelo próprio hash.
        /// </summary>
        /// <param name="hash">Hash gravado.</param>
        /// <param name="password">Senha em texto plano.</param>
        /// <returns>true se a senha gera o hash.</returns>
        public bool CheckPassword(string hash, string password)
        {
            if (string.IsNullOrEmpty(hash) || password == null)
                return false;

            SOLRITRAHashAlgorithmParams hashParams = SOLRITRAHashAlgorithmParamsFactory.New(hash);
            IRMSHashAlgorithm algoritmo = SOLRITRAHashAlgorithmFactory.New(hashParams);
            return algoritmo.VerifyHash(password, hash);
        }

        /// <summary>
        /// Hash MD5 do texto (UTF-8), em hexadecimal minúsculo.
        /// </summary>
        public static string GetMd5Hash(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                StringBuilder result = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    result.Append(b.ToString("x2"));
                return result.ToString();
            }
        }

        #endregion

        #region Métodos privados

        // Chave do login do banco de dados e das senhas de conexão: a da configuração CRYPTKEY ou, sem ela, a fixa do código.
        private static string ChaveDaInstalacao
        {
            get
            {
                string chave = Settings.Default.GetValue<string>(RMSCONFIGOPTIONSENUM.CRYPTKEY);
                return string.IsNullOrEmpty(chave) ? CHAVEFIXA : chave;
            }
        }

        private static bool TryDecrypt(string text, string key, out string decifrado)
        {
            decifrado = null;

            byte[] dados;
            try
            {
                dados = Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return false;
            }

            int tamanhoCifrado = dados.Length - TAMANHOIV - TAMANHOHMAC;
            if (tamanhoCifrado < TAMANHOBLOCO || tamanhoCifrado % TAMANHOBLOCO != 0)
                return false;

            byte[] chaveAes, chaveHmac;
            DeriveKeys(key, out chaveAes, out chaveHmac);

            // O HMAC confere antes de decifrar: chave errada ou texto alterado não passam daqui.
            byte[] hmac = ComputeHmac(chaveHmac, dados, TAMANHOIV + tamanhoCifrado);
            int diferenca = 0;
            for (int i = 0; i < TAMANHOHMAC; i++)
                diferenca |= hmac[i] ^ dados[TAMANHOIV + tamanhoCifrado + i];
            if (diferenca != 0)
                return false;

            using (Aes aes = Aes.Create())
            {
                aes.Key = chaveAes;
                byte[] iv = new byte[TAMANHOIV];
                Buffer.BlockCopy(dados, 0, iv, 0, TAMANHOIV);
                aes.IV = iv;

                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plano = decryptor.TransformFinalBlock(dados, TAMANHOIV, tamanhoCifrado);
                    decifrado = Encoding.UTF8.GetString(plano);
                }
            }

            return true;
        }

        private static void DeriveKeys(string key, out byte[] chaveAes, out byte[] chaveHmac)
        {
            if (string.IsNullOrEmpty(key))
                throw new ArgumentException("Informe a chave de criptografia.", nameof(key));

            using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(key, Salt, ITERACOES, HashAlgorithmName.SHA256))
            {
                chaveAes = pbkdf2.GetBytes(TAMANHOCHAVE);
                chaveHmac = pbkdf2.GetBytes(TAMANHOCHAVE);
            }
        }

        private static byte[] ComputeHmac(byte[] chaveHmac, byte[] dados, int tamanho)
        {
            using (HMACSHA256 hmac = new HMACSHA256(chaveHmac))
                return hmac.ComputeHash(dados, 0, tamanho);
        }

        #endregion
    }
}
