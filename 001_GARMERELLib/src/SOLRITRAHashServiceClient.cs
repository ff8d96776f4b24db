using System.ServiceModel;
using System.Drawing.Imaging;
using BCrypt.Net;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Classe utilitária para geração de hash e comparação de duas senhas
	/// </summary>
	[ServiceContract(Namespace = "http://www.valrelin.com/")]
	public interface IRMSHashServiceClient : IRMSServer
    {
        /// <summary>
        /// Verifica se é uma hash nova gerada pelo BCrypt
        /// </summary>
        [OperationContract]
        bool UseNewHash();
    }

    /// <summary>
    /// Interface para definir a geração e a verificação do hash armazenado no banco de dados.
    /// </summary>
    public interface IRMSHashAlgorithm
    {
        /// <summary>
        /// Obtém o hash de uma determinada string.
        /// </summary>
        string GenerateHash(string text);

        /// <summary>
        /// Verifica se o texto é igual ao hash gerado.
        /// </summary>
        bool VerifyHash(string text, string hash);
    }
}
