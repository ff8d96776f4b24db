using System.IO;
using System.Security.Cryptography;

namespace GARMEREL.Lib.Utils
{
    public interface IRMSStreamEncryptor
    {
        Stream encrypt(Stream p_Stream, string p_Style, out string p_ReturnString);
        Stream decrypt(Stream p_Stream, string p_Style, out string p_ReturnString);
        string getAsymmetricKeyXmlString(bool p_IncludePrivateKey);
        void setAsymmetricKeyXmlString(string p_Keys);
        void setSymmetricKeyXmlString(string p_Keys);
        string getSymmetricKeyXmlString();
        bool isKeyUpdated(string p_Style);

        /// <summary>
        /// Decripta dados de um stream utilizando o método AES
        /// </summary>
        /// <param name="streamToDecrypt">Stream a ser decriptado</param>
        /// <returns>Stream decriptado em AES</returns>
        Stream SymmetricDecryptFromAES(Stream streamToDecrypt);
    }

    public enum SymmetricKeySize
    {
        DUMMY = 0,
        /// <summary>
        /// 128 bits
        /// </summary>
        KEYSIZE_128 = 128,
        /// <summary>
        /// 192 bits
        /// </summary>
        KEYSIZE_192 = 192,
        /// <summary>
        /// 256 bits
        /// </summary>
        KEYSIZE_256 = 256
    }
}
