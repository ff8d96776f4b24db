using System.ServiceModel;

namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Preferências (linhas) do usuário por sistema, gravadas em GUSRPAR.PREFERENCIAS.
    /// </summary>
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSUserPrefsServer : IRMSServerAutoRegister
    {
        /// <summary>
        /// Preferências do usuário do contexto no sistema.
        /// </summary>
        [OperationContract]
        string GetLines(string codSistema);

        /// <summary>
        /// Preferências de um usuário no sistema.
        /// </summary>
        [OperationContract(Name = "GetLinesUsuario")]
        string GetLines(string codSistema, string codUsuario);

        /// <summary>
        /// Grava as preferências do usuário do contexto no sistema.
        /// </summary>
        [OperationContract]
        void SetLines(string codSistema, string lines);

        /// <summary>
        /// Grava as preferências de um usuário no sistema.
        /// </summary>
        [OperationContract(Name = "SetLinesUsuario")]
        void SetLines(string codSistema, string lines, string codUsuario);
    }
}
