namespace GARMEREL.Lib.Server
{
    /// <summary>
    /// Evento de customização disparado antes/depois da atualização de senha (<see cref="IRMSCustomLogin"/>).
    /// </summary>
    /// <param name="sender">Server que atualiza a senha.</param>
    /// <param name="e">Dados da nova senha.</param>
    public delegate void UpdatePasswordCustomEventHandle(object sender, UpdatePasswordArgs e);
}
