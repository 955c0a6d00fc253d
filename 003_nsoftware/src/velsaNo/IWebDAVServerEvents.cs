/*
 * Adds hooks for each web-file request kind: authentication, quota, custom verbs, locks,
 * collections and calendars, upload and download, remove, rename, copy, attribute changes and
 * browsing. Most operations come as Before, main and After methods with a writable int array
 * Result, which is how the handler answers, since every method returns void.
 */
namespace velsaNo {
  /// <summary>
  /// Web-file server events, added on top of the base server callbacks in ITLSServerEvents.
  /// </summary>
  public interface IWebDAVServerEvents : ITLSServerEvents {
    /// <summary>
    /// Cancel is the only writable slot; the user name, password and IDs are input.
    /// </summary>
    void FireAuthAttempt(long ConnectionID, string WebServerId, string UserName, string Password, string UserNameFormat, string UserID, bool[] Cancel);
    /// <summary>
    /// Delta and DecreasedBy are writable long arrays, so quota changes beyond the int range can be
    /// reported.
    /// </summary>
    void FireQueryQuota(long ConnectionID, string RequestUri, long[] Delta, long[] DecreasedBy);
    /// <summary>
    /// IfMatchHeaderPresent is a writable flag rather than an input.
    /// </summary>
    void FireBeforeRequest(long ConnectionID, string RequestMethod, string RequestUri, bool[] IfMatchHeaderPresent);
    /// <summary>
    /// This signature matches the base interface's FireExternalSign, so it hides that member; one
    /// public method in an implementing class satisfies both, but explicit implementations must
    /// name each interface.
    /// </summary>
    void FireExternalSign(long ConnectionID, string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireBeforeCustomRequest(long ConnectionID, string CustomVerb, string RequestUri, int[] Result);
    void FireCustomRequest(long ConnectionID, string CustomVerb, string RequestUri, int[] Result);
    void FireAfterCustomRequest(long ConnectionID, string CustomVerb, string RequestUri, int[] Result);
    void FireBeforeLockObject(long ConnectionID, string RequestUri, int[] Result);
    /// <summary>
    /// The handler writes the new lock token into Token; LockTimeout is an int while TimeRemaining
    /// is a long.
    /// </summary>
    void FireLockObject(long ConnectionID, string RequestUri, string LockScope, bool IsDepthInfinity, int LockTimeout, long TimeRemaining, string[] Token);
    void FireAfterLockObject(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeRefreshLock(long ConnectionID, string RequestUri, int[] Result);
    /// <summary>
    /// Refresh and unlock use a Cancel flag where the hooks around them use an int Result.
    /// </summary>
    void FireRefreshLock(long ConnectionID, string RequestUri, string LockTokenHeader, long TimeRemaining, bool[] Cancel);
    void FireAfterRefreshLock(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeUnlockObject(long ConnectionID, string RequestUri, int[] Result);
    void FireUnlockObject(long ConnectionID, string RequestUri, string LockTokenHeader, bool[] Cancel);
    void FireAfterUnlockObject(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeCreateCollection(long ConnectionID, string RequestUri, int[] Result);
    void FireCreateCollection(long ConnectionID, string RequestUri, int[] Result);
    void FireAfterCreateCollection(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeCreateCalendar(long ConnectionID, string RequestUri, int[] Result);
    void FireCreateCalendar(long ConnectionID, string RequestUri, int[] Result);
    void FireAfterCreateCalendar(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeUploadObject(long ConnectionID, string RequestUri, int[] Result);
    /// <summary>
    /// TotalBytesToProcess is long and IsChunked is a separate flag, so the total may not describe
    /// a chunked upload.
    /// </summary>
    void FireUploadObject(long ConnectionID, string RequestUri, long TotalBytesToProcess, bool IsChunked, int[] Result);
    /// <summary>
    /// Takes no URI or data, only the connection and Result, so the connection alone identifies the
    /// upload in progress.
    /// </summary>
    void FireWriteObject(long ConnectionID, int[] Result);
    void FireUploadObjectCompleted(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeDownloadObject(long ConnectionID, string RequestUri, int[] Result);
    void FireDownloadObject(long ConnectionID, string RequestUri, long TotalBytesToProcess, int[] Result);
    /// <summary>
    /// RequestedBytes says how much to supply, and Result is where the handler answers.
    /// </summary>
    void FireReadObject(long ConnectionID, int RequestedBytes, int[] Result);
    void FireDownloadObjectCompleted(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeRemoveObject(long ConnectionID, string RequestUri, int[] Result);
    void FireRemoveObject(long ConnectionID, string RequestUri, int[] Result);
    void FireAfterRemoveObject(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeRenameObject(long ConnectionID, string RequestUri, string Destination, int[] Result);
    /// <summary>
    /// IsOverwrite comes from the request; FireCopyObject also receives Depth.
    /// </summary>
    void FireRenameObject(long ConnectionID, string RequestUri, string Destination, bool IsOverwrite, int[] Result);
    void FireAfterRenameObject(long ConnectionID, string RequestUri, string Destination, int[] Result);
    void FireBeforeCopyObject(long ConnectionID, string RequestUri, string Destination, int[] Result);
    void FireCopyObject(long ConnectionID, string RequestUri, string Destination, bool IsOverwrite, int Depth, int[] Result);
    void FireAfterCopyObject(long ConnectionID, string RequestUri, string Destination, int[] Result);
    void FireBeforeSetAttributes(long ConnectionID, string RequestUri, int[] Result);
    void FireSetAttribute(long ConnectionID, string RequestUri, string AttributeName, string AttributeNamespace, string AttributeValue, int[] Result);
    void FireClearAttribute(long ConnectionID, string RequestUri, string AttributeName, string AttributeNamespace, int[] Result);
    void FireAfterSetAttributes(long ConnectionID, string RequestUri, int[] Result);
    void FireBeforeBrowse(long ConnectionID, string RequestUri, int[] Result);
    /// <summary>
    /// SubObjectsReturned is input and SubObject is writable, so the handler supplies one entry per
    /// call.
    /// </summary>
    void FireListSubObjects(long ConnectionID, string RequestUri, bool SubObjectsReturned, string[] SubObject, int[] Result);
    /// <summary>
    /// Unlike the other browse hooks, this one has no Result slot.
    /// </summary>
    void FireListAttributes(long ConnectionID, string RequestUri, string[] AttributeName);
    void FireReadAttribute(long ConnectionID, string RequestUri, string AttributeName, string AttributeNamespace, string[] AttributeValue, int[] Result);
    void FireAfterBrowse(long ConnectionID, string RequestUri, int[] Result);
    /// <summary>
    /// Reports a file error with its code and no writable slot.
    /// </summary>
    void FireFileError(long ConnectionID, string FileName, int ErrorCode);
    void FireHeadersPrepared(long ConnectionID);
  }
}
