/*
 * Declares the listing, connection-event and writer contracts for storage operations.
 * IS3ListEvents and IStorageEvents build on IBaseEvents, and IS3ListEvents also on
 * IMetadataListEvents, so implementers supply those members too. The writer and transfer
 * interfaces return nothing except ReadBlock's count.
 */
namespace KerberosClient {
    public interface IS3ListEvents : IMetadataListEvents, IBaseEvents {
        void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName);
        void FireMetadataList(string name, string value);
        /// <summary>
        /// size is long, so an object over 2 GB reports its full byte count, and each call carries
        /// its own version and deletion flags.
        /// </summary>
        void FireObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted);
        void FirePrefixList(string bucketName, string prefix);
        void FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName);
    }

    /// <summary>
    /// Same twelve members, with identical signatures, as ISessionEvents2, but it derives from
    /// IBaseEvents instead of ICommonEvents.
    /// </summary>
    public interface IStorageEvents : IBaseEvents {
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireHeader(string @field, string value);
        void FireRedirect(string location, bool[] accept);
        void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
        void FireStatus(string HTTPVersion, int statusCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
    }

    public interface IStorageWriter {
        void SetAcl(string name, string value);
        void PutObject(int code, string bucket, string objectName, string lastModified, string eTag, string ownerId, string ownerName, string uploadId, string versionId, string extra);
    }

    public interface IStorageMeta {
        void SetMetadata(int code, string value);
    }

    internal interface IBlockTransfer {
        /// <summary>
        /// ReadBlock returns an int count, so callers should use it rather than assume count bytes
        /// were filled.
        /// </summary>
        int ReadBlock(byte[] buffer, int offset, int count);
        void WriteBlock(byte[] buffer, int offset, int count, int position, int flags);
        void WriteData(byte[] data);
        void SetTracker(MailException tracker);
        void Abort();
        void SetResume(bool resume);
        void Finish();
    }
}
