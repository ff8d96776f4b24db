namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca uma ação executada no Outlook. Subtipo "O" no broker e no MDI.
    /// </summary>
    public interface IRMSActionOutlook : IRMSActionOffice
    {
    }
}
