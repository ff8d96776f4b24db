namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Validação da complexidade da nova senha (tamanho mínimo, maiúsculas, minúsculas, números e símbolos).
    /// </summary>
    public interface IRMSComplexityPasswordService
    {
        /// <summary>
        /// Valida a nova senha. Devolve a mensagem da regra violada, ou vazio se a senha é aceita.
        /// </summary>
        string ValidatePasswordComplexity();
    }
}
