namespace GARMEREL.Lib.Notification
{
    #region Interfaces

    /// <summary>
    /// Uma notificação do tipo informação.
    /// </summary>
    public interface IInformation
    {
        /// <summary>
        /// Texto da notificação.
        /// </summary>
        string Description { get; }
    }

    #endregion
}
