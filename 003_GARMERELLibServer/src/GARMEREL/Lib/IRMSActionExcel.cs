namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca uma ação executada no Excel. Subtipo "E" no broker e no MDI.
    /// </summary>
    public interface IRMSActionExcel : IRMSActionOffice
    {
    }
}
