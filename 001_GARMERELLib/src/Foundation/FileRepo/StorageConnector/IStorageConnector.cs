using System.IO;
using System.Threading.Tasks;

namespace GARMEREL.Lib.Foundation.FileRepo.StorageConnector
{
    public interface IStorageConnector
    {
        /// <summary>
        /// Compara as credenciais atual com as novas, se forem diferentes então refaz a conexão e caso não
        /// é realizado somente o stop do timer de revalidação.
        /// </summary>
        /// <param name="oldCredentials">Credenciais antigas.</param>
        /// <param name="newCredentials">Credenciais novas.</param>
        Task<bool> ValidateUpdateCredentials(string oldCredentials, string newCredentials);

        /// <summary>
        /// Realiza a conexão com o repositório de arquivos através de credenciais tipo user/password.
        /// </summary>
        /// <param name="credentials">Credenciais de usuário.</param>
        Task<bool> ConnectAsync(object credentials);

        /// <summary>
        /// Realiza a conexão com o repositório de arquivos através de protocolos de autorização e refresh token.
        /// </summary>
        /// <param name="credentials">A partir dos credentials os connectors podem instanciar os objetos de integração com as APIs dos repositórios.</param>
        /// <param name="oauthToken">A partir do OauthToken os connectors podem recuperar os tokens de autenticação.</param>
        /// <param name="authorizationCode">A partir do AuthorizationCode os connectors podem recuperar o código de autorização no repositorio de arquivos.</param>
        Task<(bool, string, bool)> ConnectUsingOauthProtocolAsync(object credentials, object oauthToken, object authorizationCode);

        /// <summary>
        /// Efetua a gravação de um arquivo no repositorio que está configurado atualmente.
        /// </summary>
        /// <param name="fileStream">Acesso a Stream que contém os dados binários do arquivo.</param>
        /// <param name="fileName">É o nome que será gravado no repositório.</param>
        /// <returns>O method retorna o id do arquivo gravado no repositório</returns>
        Task<string> UploadFileAsync(Stream fileStream, string fileName);

        /// <summary>
        /// Responsável por realizar o download de um arquivo do repositório que está configurado atualmente.
        /// </summary>
        Task<Stream> DownloadFileAsync(string fileIdentifier);

        /// <summary>
        /// Responsável por realizar a deleção de um arquivo do repositório que está configurado atualmente.
        /// </summary>
        Task DeleteFileAsync(string fileIdentifier);

        /// <summary>
        /// Retorna o espaço que o Storage está consumindo no momento no repositório configurado.
        /// </summary>
        Task<long> CheckCapacityAsync();
    }
}
