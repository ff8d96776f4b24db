/*
 * Declares a message contract that exposes only a read-only text description.
 */
namespace GARMEREL.Lib.Notification
{
    #region Interfaces

    public interface IMessage
    {
        string Description { get; }
    }

    #endregion
}
