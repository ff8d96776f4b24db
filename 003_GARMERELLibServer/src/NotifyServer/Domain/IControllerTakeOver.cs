namespace GARMEREL.Lib.Server.NotifyServer.Domain
{
    /// <summary>
    /// Tentativa do servidor corrente de assumir o controlador.
    /// </summary>
    public interface IControllerTakeOver
    {
        /// <summary>
        /// Assume o controlador quando não há registro.
        /// </summary>
        bool TakesUp(ExecutionContext context);

        /// <summary>
        /// Assume o controlador quando o registro expirou.
        /// </summary>
        bool TakesOn(ExecutionContext context);
    }
}
