namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca uma ação que executa um processo no servidor.
    /// O broker e o MDI a classificam como processo (subtipo "P").
    /// </summary>
    public interface IRMSActionServ
    {
    }
}
