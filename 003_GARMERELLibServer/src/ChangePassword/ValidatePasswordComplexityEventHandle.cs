namespace GARMEREL.Lib.Server.ChangePassword
{
    /// <summary>
    /// Evento de validação adicional de complexidade de senha, disparado pelo login antes e depois da validação padrão.
    /// </summary>
    internal delegate void ValidatePasswordComplexityEventHandle(object sender, PasswordComplexityArgs e);
}
