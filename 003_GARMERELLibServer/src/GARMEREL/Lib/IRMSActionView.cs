namespace GARMEREL.Lib
{
    /// <summary>
    /// Marca uma ação que abre uma visão (lista de registros). Subtipo "V" no broker e no MDI.
    /// </summary>
    public interface IRMSActionView : IRMSAction
    {
    }
}
