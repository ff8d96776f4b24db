namespace GARMEREL.Lib.Server.NotifyServer.Domain.Services
{
    /// <summary>
    /// Atualiza a sobrevivência (LASTPOOLDATE) do controlador.
    /// </summary>
    public interface IControllerSurvivalUpdater
    {
        void Survive(ExecutionContext context);
    }
}
