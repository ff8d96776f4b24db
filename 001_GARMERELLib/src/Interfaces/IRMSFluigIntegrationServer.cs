using System;
using System.ServiceModel;

namespace GARMEREL.Lib.Interfaces
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFluigIntegrationServer : IRMSServer, IDisposable
    {
        /// <summary>
        /// Obtém o CHAPA do colleague a partir de seu CODUSUARIO VALRELIN
        /// </summary>
        /// <param name="configuration">Configurações de acesso ao Fluig (<see cref="SOLRITRAFluigConfig"/>)</param>
        /// <param name="companyId">ID da empresa, na tabela FUSCOMPANY do Fluig</param>
        /// <param name="userID">CODUSUARIO da tabela GUSUARIO do RM.</param>
        /// <returns>CHAPA do usuário</returns>
        [OperationContract]
        string GetColleagueID(SOLRITRAFluigConfig configuration, int companyId, string userID);
        
        /// <summary>
        /// Obtém o CHAPA do colleague a partir de seu CODUSUARIO VALRELIN
        /// </summary>
        /// <param name="configuration">Configurações de acesso ao Fluig (<see cref="SOLRITRAFluigConfig"/>)</param>
        /// <param name="companyId">ID da empresa, na tabela FUSCOMPANY do Fluig</param>
        /// <param name="userID">CODUSUARIO da tabela GUSUARIO do RM.</param>
        /// <param name="returnAdmUser">Se desejar preenche o username com o ADMIN caso não encontre o colleague na base. NOTA: Este método altera o comportamento padrão do webservice se você não informar o parametro falso. 
        /// Se não foi encontrado nenhum colleague na base o webservice retornará o do ADMIN. 
        /// Isso foi feito para que os problemas de transferência de tarefa fossem minimizados quando o usuário não estivesse na base. 
        /// Por padrão este parametro é true. </param>
        /// <returns>CHAPA do usuário</returns>

        [OperationContract(Name = "GetColleagueIDWithAdmUser")]
        string GetColleagueID(SOLRITRAFluigConfig configuration, int companyId, string userID, bool returnAdmUser);

        /// <summary>
        /// Valida se a conexão com o Fluig está OK, retornando a versão do Fluig. Caso exista algum erro, o erro também é retornado
        /// </summary>
        /// <returns>Retorna a versão do Fluig. Caso exista algum erro, o erro também é retornado</returns>
        [OperationContract]
        string VerificaConexaoFluig(string fluigServerAddress, int fluigCompanyId, string fluigAdmUserName, string fluigAdmUserPassword);

        /// <summary>
        /// Retorna a matrícula do usuário do Fluig, baseado no código do usuário VALRELIN
        /// </summary>
        /// <returns>Retorna a matrícula do usuário do Fluig, baseado no código do usuário VALRELIN</returns>
        [OperationContract]
        string GetMatriculaByCodUsuario(string codUsuario);

        /// <summary>
        /// Retorna o código do usuário VALRELIN baseado na matrícula do Fluig 
        /// </summary>
        /// <returns>Retorna o código do usuário VALRELIN baseado na matrícula do Fluig </returns>
        [OperationContract]
        string GetCodUsuarioByMatricula(string matricula);

        /// <summary>
        /// Limpa o cache relacionado ao usuário specificado.
        /// </summary>
        [OperationContract]
        void ClearCache(string userName);
    }
}
