using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace GARMEREL.Lib.ImpExp
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSImpExpUtilsServer : IRMSServer, IDisposable
    {
        #region OperationContracts
        /// <summary>
        /// Retorna um codigo de coligada de cada CNPJ único
        /// </summary>
        [OperationContract]
        List<short> GetColigadas();
        
        /// <summary>
        /// Retorna uma lista de Sistemas instalados no Cliente.
        /// </summary>
        [OperationContract]
        List<String> GetSistemas();

        /// <summary>
        /// Retorna uma lista de usuarios da base de dados logada.
        /// </summary>
        [OperationContract]
        List<String> GetUsuarios();

        /// <summary>
        /// Insere um usuário VALRELIN
        /// </summary>
        /// <param name="user">Nome do Usuário</param>
        /// <param name="pass">Senha do Usuário</param>
        /// <param name="email">E-mail do Usuário</param>
        [OperationContract]
        void InsertUserValrelin(string user, string pass, string email);

        /// <summary>
        /// Envia um email referente a alteração da senha do usuário.
        /// </summary>
        /// <param name="user">Nome do Usuário</param>
        /// <param name="email">E-mail purgado do Usuário</param>
        [OperationContract]
        void SendForgotPassword(string user, string email);

        /// <summary>
        /// Calcula o CRC da lista de objetos que compõem o pacote de exportação de módulo.
        /// </summary>
        /// <param name="item">Objeto que abriga a lista de CRC's.</param>
        [OperationContract]
        short CalcCRCImpExpObjects(SOLRITRAImpExpDataItem item);

        /// <summary>
        /// Confere o CRC da lista de objetos que compõem o pacote de exportação de módulo, visando garantir a sua integridade.
        /// </summary>
        /// <param name="item">Objeto que abriga a lista de CRC's</param>
        [OperationContract]
        bool CheckCRCImpExpObjects(SOLRITRAImpExpDataItem item);

        /// <summary>
        /// Calcula o CRC de uma lista de itens de importação / exportação
        /// </summary>
        /// <param name="itens">Lista de itens referente a exportação</param>
        [OperationContract]
        void CalcCRCImpExpObjectsList(List<SOLRITRAImpExpDataItem> itens);

        /// <summary>
        /// Verifica o CRC de uma lista de itens de importação / exportação
        /// </summary>
        /// <param name="itens">Lista de itens referente a exportação</param>
        [OperationContract]
        void CheckCRCImpExpObjectsList(List<SOLRITRAImpExpDataItem> itens);
        #endregion OperationContracts
    }
}
