namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Verifica se o controlador registrado ainda está ativo.
    /// </summary>
    public interface IControllerActivityChecker
    {
        bool IsActive(ExecutionContext context);
    }
}
