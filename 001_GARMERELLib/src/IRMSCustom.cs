namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca os objetos de customização (plug-ins) do cliente, que o produto chama nos seus pontos de extensão.
    /// </summary>
    public interface IRMSCustom
    {
    }
}
