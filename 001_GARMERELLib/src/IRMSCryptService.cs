namespace GARMEREL.Lib
{
    public interface IRMSCryptService
    {
        /// <summary>
        /// Encripta uma string com o a chave de encriptação local do servidor
        /// </summary>
        string Encrypt(string text);

        /// <summary>
        /// Decripta uma string com o a chave de encriptação local do servidor
        /// </summary>
        string Decrypt(string text);
    }
}
