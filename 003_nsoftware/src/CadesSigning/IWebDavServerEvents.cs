/*
 * WebDAV server event contract that extends IServerEvents3 with per-connection request, lock,
 * collection, calendar, object transfer, copy, rename, attribute and browse callbacks. Before
 * members take an int[] Action, except BeforeRequest with its bool[] Accept. Most plain and After
 * members take an int[] OperationStatus. Uploads and downloads end in Completed members rather
 * than After ones.
 */
using System;

namespace CadesSigning
{
public interface IWebDavServerEvents : IServerEvents3
{
    void FireAuthAttempt(long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, bool[] Allow);

    /// <summary>
    /// Available and Used are long arrays, so an implementer writes both quota figures back.
    /// </summary>
    void FireQueryQuota(long ConnectionId, string Username, long[] Available, long[] Used);

    void FireBeforeRequest(long ConnectionId, string HTTPMethod, string URL, bool[] Accept);

    void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

    void FireBeforeCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] Action);

    void FireCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);

    void FireAfterCustomRequest(long ConnectionID, string RequestMethod, string Path, int[] OperationStatus);

    void FireBeforeLockObject(long ConnectionID, string Path, int[] Action);

    /// <summary>
    /// LockObject is the only lock member that can issue a Token, through its string array.
    /// RefreshLock and UnlockObject receive Token as a plain string and answer only through
    /// LockFound, and none of the three takes an OperationStatus.
    /// </summary>
    void FireLockObject(long ConnectionID, string Path, string Owner, bool Exclusive, int Depth, long Timeout, string[] Token);

    void FireAfterLockObject(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeRefreshLock(long ConnectionID, string Path, int[] Action);

    void FireRefreshLock(long ConnectionID, string Path, string Token, long Timeout, bool[] LockFound);

    void FireAfterRefreshLock(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeUnlockObject(long ConnectionID, string Path, int[] Action);

    void FireUnlockObject(long ConnectionID, string Path, string Token, bool[] LockFound);

    void FireAfterUnlockObject(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeCreateCollection(long ConnectionID, string Path, int[] Action);

    void FireCreateCollection(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterCreateCollection(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeCreateCalendar(long ConnectionID, string Path, int[] Action);

    void FireCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterCreateCalendar(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeUploadObject(long ConnectionID, string Path, int[] Action);

    /// <summary>
    /// UploadObject takes RestartAt and Append, while DownloadObject takes RestartAt only;
    /// WriteObject and ReadObject carry no path.
    /// </summary>
    void FireUploadObject(long ConnectionId, string Path, long RestartAt, bool Append, int[] OperationStatus);

    void FireWriteObject(long ConnectionId, int[] OperationStatus);

    void FireUploadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);

    void FireBeforeDownloadObject(long ConnectionID, string Path, int[] Action);

    void FireDownloadObject(long ConnectionId, string Path, long RestartAt, int[] OperationStatus);

    void FireReadObject(long ConnectionId, int Size, int[] OperationStatus);

    void FireDownloadObjectCompleted(long ConnectionId, string Path, int[] OperationStatus);

    void FireBeforeRemoveObject(long ConnectionID, string Path, int[] Action);

    void FireRemoveObject(long ConnectionID, string Path, int[] OperationStatus);

    void FireAfterRemoveObject(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeRenameObject(long ConnectionID, string OldPath, string NewPath, int[] Action);

    /// <summary>
    /// RenameObject receives Overwrite, and CopyObject adds Depth; both report through
    /// OperationStatus.
    /// </summary>
    void FireRenameObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int[] OperationStatus);

    void FireAfterRenameObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

    void FireBeforeCopyObject(long ConnectionID, string OldPath, string NewPath, int[] Action);

    void FireCopyObject(long ConnectionID, string OldPath, string NewPath, bool Overwrite, int Depth, int[] OperationStatus);

    void FireAfterCopyObject(long ConnectionID, string OldPath, string NewPath, int[] OperationStatus);

    void FireBeforeSetAttributes(long ConnectionID, string Path, int[] Action);

    /// <summary>
    /// SetAttribute and ClearAttribute each take a single NS and Name pair, whereas the Before and
    /// After attribute members take only the path.
    /// </summary>
    void FireSetAttribute(long ConnectionId, string Path, string NS, string Name, string Value, int[] OperationStatus);

    void FireClearAttribute(long ConnectionId, string Path, string NS, string Name, int[] OperationStatus);

    void FireAfterSetAttributes(long ConnectionID, string Path, int[] OperationStatus);

    void FireBeforeBrowse(long ConnectionID, string Path, int[] Action);

    /// <summary>
    /// Browse replies go through arrays: Objects for sub-objects, Attributes for the attribute list
    /// and Value for one attribute read. ListAttributes alone has no OperationStatus.
    /// </summary>
    void FireListSubObjects(long ConnectionId, string Path, bool Recursive, string[] Objects, int[] OperationStatus);

    void FireListAttributes(long ConnectionId, string Path, string[] Attributes);

    void FireReadAttribute(long ConnectionId, string Path, string NS, string Name, string[] Value, int[] OperationStatus);

    void FireAfterBrowse(long ConnectionID, string Path, int[] OperationStatus);

    /// <summary>
    /// FileError and HeadersPrepared have no writable parameter and only inform.
    /// </summary>
    void FireFileError(long ConnectionID, string FileName, int ErrorCode);

    void FireHeadersPrepared(long ConnectionId);
}
}
