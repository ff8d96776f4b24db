/*
 * Declares chunked file transfer. BeginUpload returns a Guid that each Upload call and the final
 * EndUpload take, and a parallel set of methods keys an upload by a server file path string
 * instead. Downloads follow the same shape with BeginDownload, Download and EndDownload on a Guid.
 * Other members resolve file names and read whole files.
 */
using System.ServiceModel;
using System;

namespace GARMEREL.Lib
{
    [ServiceContract(Namespace = "http://www.valrelin.com/")]
    public interface IRMSFileServer : IRMSServer
    {
        [OperationContract]
        Guid BeginUpload();
        [OperationContract]
        void Upload(Guid fileID, byte[] data, int count);
        [OperationContract]
        void EndUpload(Guid fileID, bool canceled, long size);
        [OperationContract]
        string BeginUploadOnFilePath(string fileName, string serverFolderName);
        [OperationContract]
        void UploadOnFilePath(String filePath, byte[] data, int count);
        [OperationContract]
        void EndUploadOnFilePath(String filePath, bool canceled, long size);

        [OperationContract]
        Int64 BeginDownload(Guid fileID);

        /// <summary>
        /// The long offset lets reads reach past 2,147,483,647 bytes, the int maximum. For example,
        /// byte 3,000,000,000 of a file can only be addressed through this Download2 form.
        /// </summary>
        [OperationContract(Name = "Download2")]
        byte[] Download(Guid fileID, long offset, int count);

        [OperationContract]
        [Obsolete("O parâmetro Offset deve ser do tipo long.")]
        byte[] Download(Guid fileID, int offset, int count);

        [OperationContract(Name = "EndDownload2")]
        void EndDownload(Guid fileID, long size, bool delete);

        [OperationContract]
        [Obsolete("O parâmetro Offset deve ser do tipo long.")]
        void EndDownload(Guid fileID, int size, bool delete);
        [OperationContract]
        string GetFileName(Guid fileID);

        [OperationContract(Name = "GetFileNameWithCheckExists")]
        string GetFileName(Guid fileID, bool checkExists);

        [OperationContract(Name = "GetFileNameWithString")]
        string GetFileName(string fileName, string filePath, bool checkExists);

        /// <summary>
        /// AddFile has no OperationContract, so it is not a WCF operation and serves only direct
        /// callers.
        /// </summary>
        Guid AddFile(String fileName);

        [OperationContract]
        byte[] Read(string fileName);
        [OperationContract]
        byte[] ReadFileFromFileServerPath(string fileName);
        [OperationContract]
        string GetFileServerPath();
    }
}
