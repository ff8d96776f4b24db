/*
 * Declares the WCF update service, through which clients read file lists per layer and pull files
 * in chunks by offset and count.
 */
using System;
using System.ServiceModel;

namespace GARMEREL.Lib.Update
{
    [ServiceContract(Namespace="http://www.valrelin.com/")]
    public interface IRMSUpdateServer: IRMSServer, IRMSServerAutoRegister
    {
        [OperationContract]
        string GetDownloadCachePath();

        [OperationContract]
        bool HasFastUpdate(SOLRITRAUpdateLayer layer, string hashClient);

        [OperationContract]
        SOLRITRAUpdateFileList LoadFileList(SOLRITRAUpdateLayer layer);

        [OperationContract]
        bool IsInitialized();

        /// <summary>
        /// The Guid returned here is the same type that the ticketed Download and EndDownload take.
        /// </summary>
        [OperationContract]
        Guid BeginDownload();

        [OperationContract]
        byte[] Download(string fileName, long offset, int count);

        /// <summary>
        /// WCF needs distinct operation names, so this overload is exposed as DownloadWithTicket.
        /// </summary>
        [OperationContract(Name="DownloadWithTicket")]
        byte[] Download(Guid ticketId, string fileName, long offset, int count);

        [OperationContract]
        void EndDownload(Guid ticketId);
    }
}
