using System.IO;
using System.Threading.Tasks;

namespace GARMEREL.Lib.Foundation.FileRepo.Connector.OneDriveForBusiness
{
    /// <summary>
    /// Serviço de acesso ao OneDrive For Business
    /// </summary>
    public interface IOneDriveForBusinessService
    {
        /// <summary>
        /// Método utilizado para conexão e autenticação ao OneDrive For Business
        /// </summary>
        void Auth();

        /// <summary>
        /// Recupera as informações do drive de armazenamento em relação a sua cota de memória.
        /// </summary>
        /// <returns>Retorna a cota do drive de armazenamento do OneDrive For Business</returns>
        Task<long> GetDriveQuotaAsync();

        /// <summary>
        /// Realiza a deleção de arquivos no OneDrive For Business.
        /// </summary>
        /// <param name="fileIdentifier"> Identificador único do arquivo.</param>
        Task DeleteAsync(string fileIdentifier);

        /// <summary>
        /// Realiza o download de um arquivo do OneDrive For Business
        /// </summary>
        /// <param name="fileIdentifier">Id do arquivo no OneDrive For Business</param>
        /// <returns>Stream do arquivo do OneDrive For Business</returns>
        Task<Stream> DownloadFile(string fileIdentifier);

        /// <summary>
        /// Efetua a gravação de um arquivo no repositorio que está configurado para OneDrive For Business
        /// </summary>
        /// <param name="fileStream">Acesso a Stream que contém os dados binários do arquivo.</param>
        /// <param name="fileName">É o nome que será gravado no OneDrive For Business</param>
        /// <returns>O method retorna o id do arquivo gravado no OneDrive For Business</returns> 
        Task<string> UploadFileAsync(Stream fileStream, string fileName);
    }
}
