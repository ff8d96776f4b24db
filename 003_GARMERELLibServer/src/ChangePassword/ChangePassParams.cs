using GARMEREL.Lib.Data;

namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Dados de uma troca de senha, passados aos serviços criados por <see cref="SOLRITRAChangePasswordFactory"/>.
    /// </summary>
    public class ChangePassParams
    {
        #region Construtores

        /// <summary>
        /// Troca de senha sem usuário identificado (só validação de complexidade).
        /// </summary>
        public ChangePassParams(IDbServices dbs, string lastPassword, string password)
            : this(dbs, lastPassword, password, null)
        {
        }

        /// <summary>
        /// Troca de senha do usuário informado.
        /// </summary>
        public ChangePassParams(IDbServices dbs, string lastPassword, string password, string codUsuario)
        {
            DBS = dbs;
            LastPassword = lastPassword;
            Password = password;
            CodUsuario = codUsuario;
        }

        #endregion

        #region Propriedades

        /// <summary>
        /// Conexão com o banco do alias.
        /// </summary>
        public IDbServices DBS { get; private set; }

        /// <summary>
        /// Senha atual (ou token de "esqueci minha senha").
        /// </summary>
        public string LastPassword { get; private set; }

        /// <summary>
        /// Nova senha, sem hash.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Código do usuário (GUSUARIO.CODUSUARIO).
        /// </summary>
        public string CodUsuario { get; private set; }

        #endregion
    }
}
