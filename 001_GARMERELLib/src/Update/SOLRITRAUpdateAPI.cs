/*
 * Declares the update client's callback delegates, its layer enums and an internal handler
 * contract. The handler mirrors the update server but downloads a whole file with a progress
 * callback.
 */
using System;
using System.Net.NetworkInformation;
using System.Windows.Forms;

namespace GARMEREL.Lib.Update
{
    public delegate void SOLRITRAUpdateClientWaitWindowEventHandler(Action retryHandler);
    public delegate void SOLRITRAUpdateClientEventHandler(SOLRITRAUpdateClientEventArgs args);
    /// <summary>
    /// Returns a bool, so the handler passes a result back to the code reporting progress.
    /// </summary>
    public delegate bool SOLRITRAUpdateProgressEventHandler(int currentProgress);

    /// <summary>
    /// A default value of this enum is Undefined (0), while the default of SOLRITRAUpdateLayer is
    /// Client (0).
    /// </summary>
    public enum SOLRITRAUpdateFileLayer
    {
        Undefined,
        Interface,
        Client,
        Server,
        Web,
        None
    }

    public enum SOLRITRAUpdateLayer
    {
        Client,
        Server,
        Web,
    }

    internal interface IRMSUpdateHandler: IDisposable
    {
        string GetDownloadCachePath();

        bool HasFastUpdate(SOLRITRAUpdateLayer layer, string hashClient);

        SOLRITRAUpdateFileList LoadFileList(SOLRITRAUpdateLayer layer);

        bool IsActive();

        bool Download(SOLRITRAUpdateFile file, string fileName, SOLRITRAUpdateProgressEventHandler progress);
    }
}
