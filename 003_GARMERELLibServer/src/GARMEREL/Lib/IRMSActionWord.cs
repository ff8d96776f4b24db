namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca uma ação executada no Word. Subtipo "R" no broker e no MDI.
    /// </summary>
    public interface IRMSActionWord : IRMSActionOffice
    {
    }
}
