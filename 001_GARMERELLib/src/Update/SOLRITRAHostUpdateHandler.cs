/*
 * Implements the same update handler through a remote IRMSUpdateServer object that SOLRITRABroker
 * returns for a TCP host connection. Every query except Download is forwarded straight to that
 * object. The constructor parses the address as "host" or "host:port". Download pulls the file in
 * chunks of up to 1 MiB, appends each chunk to a new local file and reports a percentage after
 * each one. Dispose releases the remote object.
 */
using System;
using System.IO;

namespace GARMEREL.Lib.Update
{
    public class SOLRITRAHostUpdateHandler : IRMSUpdateHandler
    {
        private const int BufferSize = 1048576;
        private readonly IRMSUpdateServer UpdateServer;

        public SOLRITRAHostUpdateHandler(string updateServerAddress)
        {
            this.UpdateServer = CreateUpdateServer(updateServerAddress);
        }

        private static IRMSUpdateServer CreateUpdateServer(string updateServerAddress)
        {
            string address;
            int port;
            // The address is split at the first colon, so "srv:9000" gives host srv and port 9000.
            // A leading colon (index 0) or no colon at all makes the whole string the address,
            // with the broker's default port. A non-numeric port makes Convert.ToInt32 throw.
            var index = updateServerAddress.IndexOf(":");
            if (index > 0)
            {
                address = updateServerAddress.Substring(0, index);
                port = Convert.ToInt32(updateServerAddress.Substring(index + 1));
            }
            else
            {
                address = updateServerAddress;
                port = SOLRITRABroker.Params.Port;
            }

            var tcpSolritraConnection = new SOLRITRAHostConnection(address, port);
            return (IRMSUpdateServer)SOLRITRABroker.GetServerInstance(typeof(IRMSUpdateServer), "SOLRITRAUpdateServer", false, tcpSolritraConnection);
        }

        public void Dispose()
        {
            this.UpdateServer.Dispose();
        }


        public bool Download(SOLRITRAUpdateFile file, string fileName, SOLRITRAUpdateProgressEventHandler progress)
        {
            var offset = 0;
            var fileSize = file.Size;

            var isProgerssCanceled = false;
            // FileMode.CreateNew throws if fileName already exists, so the caller must supply a
            // path that does not exist yet.
            using (var destFile = new FileStream(fileName, FileMode.CreateNew, FileAccess.Write))
            {
                // Progress 0 is reported before the first request. Cancelling here leaves an empty
                // file behind.
                isProgerssCanceled = progress(0);
                if (isProgerssCanceled) return false;

                while (!isProgerssCanceled)
                {
                    var buffer = this.UpdateServer.Download(file.FilePath, offset, BufferSize);
                    var readed = buffer.Length;

                    destFile.Write(buffer, 0, readed);
                    offset += readed;

                    // Example: offset 1048576 with a Size of 3000000 gives 34. The value is capped
                    // at 100 in case the server returns more bytes than Size.
                    var progressPercent = (int)(((double)offset / (double)fileSize) * 100);
                    progressPercent = (progressPercent > 100) ? 100 : progressPercent;
                    isProgerssCanceled = progress(progressPercent);
                    // A chunk shorter than BufferSize marks the end of the file. A file whose size
                    // is an exact multiple of BufferSize therefore needs one more request that
                    // returns zero bytes.
                    if (readed < BufferSize)
                    {
                        break;
                    }
                }
            }

            return !isProgerssCanceled;
        }

        public string GetDownloadCachePath()
        {
            return this.UpdateServer.GetDownloadCachePath();
        }

        public bool HasFastUpdate(SOLRITRAUpdateLayer layer, string hashClient)
        {
            return this.UpdateServer.HasFastUpdate(layer, hashClient);
        }

        public bool IsActive()
        {
            // Both checks must pass. Because && short-circuits, IsInitialized is not called when
            // the service is inactive.
            return UpdateServer.CheckServiceActivity()
                   && UpdateServer.IsInitialized();
        }

        public SOLRITRAUpdateFileList LoadFileList(SOLRITRAUpdateLayer layer)
        {
            return this.UpdateServer.LoadFileList(layer);
        }
    }
}
