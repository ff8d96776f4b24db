namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Verifica se o servidor corrente é o controlador do serviço.
    /// </summary>
    public interface IControllerChecker
    {
        bool IsController(ExecutionContext context);
    }
}
