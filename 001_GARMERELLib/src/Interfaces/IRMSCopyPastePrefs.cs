using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSCopyPastePrefs : IRMSServerAutoRegister
    {
        /// <summary>
        /// Recupera o layout para o funcionamento do Copy Paste para um determinado
        /// formulário de edição com base no seu nome e nome de usuário.
        /// </summary>
        /// <param name="editFormName">Nome do formulário de edição a ser recuperado o layout.</param>
        /// <param name="userName">Nome de usuário.</param>
        /// <returns>Layout para o formulário caso exista o layout registrado caso não seja null.</returns>
        [OperationContract]
        string GetCopyPastePrefsLayout(string editFormName, string userName);

        /// <summary>
        /// Registra um novo layout para o formulário de edição passado por parâmetro junto com o nome de usuário para obter o 
        /// layout com [GetCopyPastePrefsLayout].
        /// </summary>
        /// <param name="editFormName">Nome do formulário de edição a ser recuperado o layout.</param>
        /// <param name="userName">Nome de usuário.</param>
        /// <param name="layout">Layout a ser salvo.</param>
        [OperationContract]
        void SetCopyPastePrefsLayout(string editFormName, string userName, string layout);
    }
}
