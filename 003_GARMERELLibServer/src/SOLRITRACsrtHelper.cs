/*
 * Builds CSRT data for an access key in three steps: fetch the encrypted CSRT values for a UF from
 * SOLRITRALicence, decrypt the CSRT and its id with AES-CBC, then hash the plain CSRT joined with
 * the access key. The AES key is the SHA-256 of a secret joined with the id returned by
 * GetValrelinId. GetSecret recovers that secret by XOR-ing a Base64-decoded constant with a
 * repeating byte key. The result object carries the licence's contact fields, the decrypted id and
 * the hash.
 */
using GARMEREL.Lib.LicenceServer;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Result of AssinaNFE: contact fields copied from the licence CSRT info, the decrypted IdCsrt,
    /// the Base64 SHA-1 HashCsrt and the access key as passed in.
    /// </summary>
    public class SOLRITRANfeCsrtInfo
    {
        public string Cnpj { get; set; }

        public string Contato { get; set; }

        public string Email { get; set; }

        public string Fone { get; set; }

        public string IdCsrt { get; set; }

        public string HashCsrt { get; set; }

        public string ChaveAcesso { get; set; }

    }


    public class SOLRITRACsrtHelper
    {
        private static readonly byte[] XorKey =
        {
            0x00, 0x00, 0x00
        };

        private const string Obfuscated = "OBFUSCATED_SECRET_PLACEHOLDER";

        /// <summary>
        /// When GetCsrt reports an error, throws SOLRITRAValidateException with that error's
        /// message and code. Otherwise both encrypted fields are decrypted with the same valrelin
        /// id before hashing.
        /// </summary>
        public static SOLRITRANfeCsrtInfo AssinaNFE(string uf, string chaveAcesso)
        {
            SOLRITRACsrtInfo rcHelpper = SOLRITRALicence.GetCsrt(uf);

            if (rcHelpper.HasError())
                throw new SOLRITRAValidateException(rcHelpper.Error.Message, rcHelpper.Error.ErrorCode.ToString());

            var valrelinID = SOLRITRALicence.GetValrelinId();

            string csrt = DecryptAESCBC(rcHelpper.Csrt, valrelinID);

            string idCsrt = DecryptAESCBC(rcHelpper.IdCsrt, valrelinID);

            // The hash input is the plain CSRT followed directly by the access key, with no
            // separator: CSRT "abc" and key "123" hash the UTF-8 bytes of "abc123".
            string sha1 = CalcularSHA1String(csrt + chaveAcesso);

            SOLRITRANfeCsrtInfo nfeCsrtInfo = new SOLRITRANfeCsrtInfo()
            {
                Cnpj = rcHelpper.Cnpj,
                Contato = rcHelpper.Contact,
                Email = rcHelpper.Mail,
                Fone = rcHelpper.Phone,
                IdCsrt = idCsrt,
                HashCsrt = sha1,
                ChaveAcesso = chaveAcesso
            };

            return nfeCsrtInfo;
        }

        /// <summary>
        /// SHA-1 gives 20 bytes, so the Base64 result is always 28 characters ending in a single
        /// '='.
        /// </summary>
        private static string CalcularSHA1String(string input)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                // Converte a string para um array de bytes
                byte[] inputBytes = Encoding.UTF8.GetBytes(input);

                // Calcula o hash do array de bytes
                byte[] hashBytes = sha1.ComputeHash(inputBytes);

                // Converte o array de bytes para uma string em Base64
                string resultado = Convert.ToBase64String(hashBytes);

                return resultado;
            }
        }

        /// <summary>
        /// Expects Base64 of a 16-byte IV followed by the ciphertext. A payload shorter than 16
        /// bytes makes the first BlockCopy throw. Exactly 16 bytes leaves an empty ciphertext,
        /// which DecryptStringFromBytes_Aes rejects.
        /// </summary>
        private static string DecryptAESCBC(string payload, string valrelinID)
        {
            byte[] fullCipher = Convert.FromBase64String(payload);

            // Split IV and encrypted data
            byte[] IV = new byte[16];
            Buffer.BlockCopy(fullCipher, 0, IV, 0, 16);

            byte[] cipherText = new byte[fullCipher.Length - 16];
            Buffer.BlockCopy(fullCipher, 16, cipherText, 0, fullCipher.Length - 16);

            // Derive key using SHA-256
            byte[] salt = Encoding.UTF8.GetBytes(GetSecret() + valrelinID);
            byte[] key = new byte[32];
            using (var sha256 = SHA256.Create())
            {
                // The 32-byte SHA-256 digest serves as an AES-256 key, so a different valrelin id
                // produces a different key for the same payload.
                key = sha256.ComputeHash(salt);
            }

            string plainText = DecryptStringFromBytes_Aes(cipherText, key, IV);

            return plainText;
        }

        /// <summary>
        /// Null or empty inputs raise ArgumentNullException. Decryption runs in CBC mode with the
        /// Aes default PKCS7 padding, and StreamReader decodes the bytes as text, UTF-8 by default.
        /// </summary>
        private static string DecryptStringFromBytes_Aes(byte[] cipherText, byte[] Key, byte[] IV)
        {
            // Check arguments.
            if (cipherText == null || cipherText.Length == 0)
                throw new ArgumentNullException("cipherText");
            if (Key == null || Key.Length == 0)
                throw new ArgumentNullException("Key");
            if (IV == null || IV.Length == 0)
                throw new ArgumentNullException("IV");

            // Declare the string used to hold the decrypted text.
            string plaintext = null;

            // Create an Aes object
            // with the specified key and IV.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Key;
                aesAlg.IV = IV;
                aesAlg.Mode = CipherMode.CBC;

                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            plaintext = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }

            return plaintext;
        }

        /// <summary>
        /// Base64-decodes the constant and XORs byte i with XorKey[i % XorKey.Length], so the key
        /// repeats over longer data. The bytes are then read as UTF-8.
        /// </summary>
        private static string GetSecret()
        {
            var data = Convert.FromBase64String(Obfuscated);
            var result = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                result[i] = (byte)(data[i] ^ XorKey[i % XorKey.Length]);
            }
            return Encoding.UTF8.GetString(result);
        }
    }
}
