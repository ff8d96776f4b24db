namespace GARMEREL.Lib.Notification
{
    #region Interfaces

    /// <summary>
    /// Uma notificação do tipo erro.
    /// </summary>
    public interface IError
    {
        /// <summary>
        /// Texto da notificação.
        /// </summary>
        string Description { get; }
    }

    #endregion
}
