namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Histórico de senhas do usuário: impede repetir as últimas senhas (parâmetro LastPasswordHistory).
    /// </summary>
    public interface IRMSHistoryPasswordService
    {
        /// <summary>
        /// Verifica se a nova senha está entre as últimas senhas do usuário.
        /// Devolve a mensagem de erro, ou vazio se a senha pode ser usada.
        /// </summary>
        string ValidateLastPasswordHistory();

        /// <summary>
        /// Grava a nova senha no histórico do usuário e descarta as que passam do limite.
        /// Devolve a mensagem de erro, ou vazio.
        /// </summary>
        /// <param name="generateHash">Indica que a senha dos parâmetros está aberta e deve ser gravada com hash.</param>
        string UpdateLastPasswordHistory(bool generateHash);
    }
}
