/*
 * Declares the client-side RSS reader actions: starting and stopping, reloading channels, opening
 * the reader and configuration forms, and pausing a timer. Its events are typed by the delegates
 * in RSSReaderDelegates.
 */
using System;
using System.Data;

namespace GARMEREL.Lib.RSSReader
{
    public interface IRMSActionRSS
    {
        event OnNewMessagesDelegate OnNewMessagesEvent;
        event UpdateProgressDelegate UpdateProgressEvent;
        event UpdatePausedStatusDelegate UpdatePausedStatusEvent;
        event UpdateTableCanalDelegate UpdateTableCanalEvent;
        event UpdateTableItemDelegate UpdateTableItemEvent;

        void Start();
        void Stop();
        void ReloadChannels();
        void OpenReaderForm();
        void OpenReaderForm(int SelectChannel);
        void OpenConfigForm();
        void PausaTimerMethod();
        String GetCanaisAtualizadosCaption();
        /// <summary>
        /// Takes the same two tables as OnNewMessagesEvent, so a handler can pass its arguments
        /// straight through.
        /// </summary>
        string MountNotifyMessage(DataTable tbNewItens, DataTable tbChannel);
        int GetPopupTime();
    }
}
