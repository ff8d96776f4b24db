namespace GARMEREL.Lib.Notification
{
    #region Interfaces

    /// <summary>
    /// Uma notificação do tipo aviso.
    /// </summary>
    public interface IWarning
    {
        /// <summary>
        /// Texto da notificação.
        /// </summary>
        string Description { get; }
    }

    #endregion
}
