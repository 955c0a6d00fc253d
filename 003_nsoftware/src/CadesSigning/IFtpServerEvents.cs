/*
 * FTP server event contract that follows IFileServerEvents' grouping: Before members take an int[]
 * Action, and the plain and After members report through int[] OperationStatus. It adds reply
 * rewriting, per-connection TLS callbacks, and upload and download progress members that only
 * inform.
 */
using System;

namespace CadesSigning
{
public interface IFtpServerEvents
{
    void FireError(int ErrorCode, string Description);

    void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);

    void FireConnect(long ConnectionID, string RemoteAddress, int RemotePort);

    /// <summary>
    /// This AuthAttempt receives the Password itself and answers through Allow, while
    /// IFileServerEvents uses a separate FireAuthPassword for that.
    /// </summary>
    void FireAuthAttempt(long ConnectionID, string Username, string Password, bool[] Allow);

    /// <summary>
    /// Ignore is the only writable value here; CommandProcessed reports its ReplyCode read-only.
    /// </summary>
    void FireCommandReceived(long ConnectionID, string Command, string Parameters, bool[] Ignore);

    void FireCommandProcessed(long ConnectionID, string CurrentDirectory, string Command, int ReplyCode);

    /// <summary>
    /// Code and Reply are both arrays, so an implementer can replace the numeric code and the reply
    /// text; Command is read-only.
    /// </summary>
    void FireBeforeSendReply(long ConnectionID, int[] Code, string[] Reply, string Command);

    void FireDisconnect(long ConnectionID);

    void FireBeforeCreateDirectory(long ConnectionID, string Directory, int[] Action);

    void FireBeforeChangeDirectory(long ConnectionID, string Directory, int[] Action);

    /// <summary>
    /// The upload before-member also receives RestartAt and Append, while the download one receives
    /// RestartAt only.
    /// </summary>
    void FireBeforeUploadFile(long ConnectionID, string Path, long RestartAt, bool Append, int[] Action);

    void FireBeforeDownloadFile(long ConnectionID, string Path, long RestartAt, int[] Action);

    void FireBeforeRemoveDirectory(long ConnectionID, string Directory, int[] Action);

    void FireBeforeRemoveFile(long ConnectionID, string Path, int[] Action);

    void FireBeforeRenameFile(long ConnectionID, string OldPath, string NewPath, int[] Action);

    void FireBeforeFind(long ConnectionID, string Directory, int[] Action);

    void FireBeforeRequestAttributes(long ConnectionID, string Path, int[] Action);

    /// <summary>
    /// Directory arrives as a string array here and in ChangeDirectory, RemoveDirectory and
    /// FindInit, so an implementer can write a different directory back; the After members get it
    /// as a plain string.
    /// </summary>
    void FireCreateDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);

    void FireChangeDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);

    void FireUploadFile(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);

    void FireDownloadFile(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);

    /// <summary>
    /// WriteFile, ReadFile, TransferCompleted, FindNext and FindClose carry only the connection id,
    /// plus Size for ReadFile, with no path or handle.
    /// </summary>
    void FireWriteFile(long ConnectionId, int[] OperationStatus);

    void FireReadFile(long ConnectionId, int Size, int[] OperationStatus);

    void FireTransferCompleted(long ConnectionId, int[] OperationStatus);

    void FireRemoveDirectory(long ConnectionID, string[] Directory, int[] OperationStatus);

    void FireRemoveFile(long ConnectionID, string Path, int[] OperationStatus);

    void FireRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

    void FireFindInit(long ConnectionId, string[] Directory, int[] OperationStatus);

    void FireFindNext(long ConnectionId, int[] OperationStatus);

    void FireFindClose(long ConnectionId, int[] OperationStatus);

    void FireRequestAttributes(long ConnectionId, string Path, int[] OperationStatus);

    void FireAfterCreateDirectory(long ConnectionID, string Directory, int[] OperationStatus);

    void FireAfterChangeDirectory(long ConnectionID, string Directory, int[] OperationStatus);

    void FireAfterRemoveDirectory(long ConnectionID, string Directory, int[] OperationStatus);

    void FireAfterRemoveFile(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterRenameFile(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

    void FireAfterRequestAttributes(long ConnectionID, string Path, int[] OperationStatus);

    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    /// <summary>
    /// TLS members here are keyed by connection id, unlike the host-string forms in the client
    /// interfaces; TLSPSK lets the implementer fill both PSK and CipherSuite.
    /// </summary>
    void FireTLSHandshake(long ConnectionID, string ServerName, bool[] Abort);

    void FireTLSEstablished(long ConnectionId);

    void FireTLSPSK(long ConnectionId, string Identity, string[] PSK, string[] CipherSuite);

    void FireTLSShutdown(long ConnectionId);

    void FireTLSCertValidate(long ConnectionId, bool[] Accept);

    void FireDownloadBegin(long ConnectionID, string Path);

    /// <summary>
    /// Progress comes before Total here, the reverse of FireProgress(Total, Current, ...)
    /// elsewhere. Both are long, so positional arguments passed in the wrong order swap silently.
    /// </summary>
    void FireDownloadProgress(long ConnectionID, string Path, long Progress, long Total);

    void FireDownloadEnd(long ConnectionID, string Path);

    void FireUploadBegin(long ConnectionID, string Path);

    void FireUploadProgress(long ConnectionID, string Path, long Progress, long Total);

    void FireUploadEnd(long ConnectionID, string Path);

    void FireNotification(string EventID, string EventParam);
}
}
