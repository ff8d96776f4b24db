namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca os servidores que o Host registra (publica) sozinho ao subir.
    /// </summary>
    public interface IRMSServerAutoRegister : IRMSServer
    {
    }
}
