using System;
using System.Data.Common;
using System.ServiceModel;

namespace GARMEREL.Lib
{
	/// <summary>
	/// Informações no Repositório de Imagens
	/// </summary>
	public class SOLRITRAImageInfo
    {
		/// <summary>
		/// Identificador da imagem
		/// </summary>
		public int ID;
		/// <summary>
		/// Hash da imagem usado para comparação
		/// </summary>
		public string Hash;
		/// <summary>
		/// Imagem salva em base64.
		/// </summary>
		public byte[] Image;
		/// <summary>
		/// Data de modificação da imagem
		/// </summary>
		public DateTime? ModificationDate;
    }

    /// <summary>
    /// Serviço que gerencia as imagens armazenadas em repositório.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSImageServer : IRMSServer
    {
        /// <summary>
        /// Compara o hash do objeto Imagem.
        /// </summary>
        [OperationContract]
        bool CompareHash(int id, string hash);

        /// <summary>
        /// Recupera informações da imagem
        /// </summary>
        [OperationContract]
        SOLRITRAImageInfo GetImageById(int id);

        /// <summary>
        /// Salva uma Imagem no SGBD, caso o parâmetro ID seja igual a zero,
        /// a função retorna o ID gerado para a Imagem
        /// </summary>
        [OperationContract]
        int SetImage(byte[] image, int ID);

        /// <summary>
        /// Remove uma imagem do repositório pelo Id.
        /// </summary>
        [OperationContract]
        void RemoveImage(int ID);

        /// <summary>
        /// Recupera a logo que é utilizada no programa.
        /// </summary>
        [OperationContract]
        SOLRITRAImageInfo GetLogo(int codColigada, string codSistema);

        /// <summary>
        /// Salva alterações na logo utilizada no sistema, executado pelo Back Office.
        /// </summary>
        [OperationContract]
        int SetLogo(byte[] image, string codSistema, string codUsuario);

        /// <summary>
        /// Recupera do Banco de Dados, o Id da logo de uma coligada
        /// </summary>
        [OperationContract]
        int GetLogoId(int codColigada);

        [OperationContract]
        int GetCustomLogoID();
    }
}
