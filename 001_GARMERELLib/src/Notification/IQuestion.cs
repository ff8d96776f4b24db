namespace GARMEREL.Lib.Notification
{
    #region Interfaces

    /// <summary>
    /// Uma notificação do tipo pergunta.
    /// </summary>
    public interface IQuestion
    {
        /// <summary>
        /// Texto da notificação.
        /// </summary>
        string Description { get; }
    }

    #endregion
}
