/*
 * Extends the TLS server events with authentication, quota, custom verbs, locking, collection and
 * calendar creation, upload and download, removal, rename, copy, attribute editing and browsing.
 * Since the status, handled, doOperation, lockToken and listing parameters are arrays, a handler
 * can write into them for the caller to read. FireHeadersPrepared is declared here and is absent
 * from the base interface.
 */
namespace talvilin
{

/// <summary>
/// WebDAV server callbacks built on ITLSServerEvents. Most operations come as Before, main and After calls, with
/// a status code written to element zero.
/// </summary>
public interface IWebDAVServerEvents : ITLSServerEvents
{
	/// <summary>
	/// Same shape as the KMIP and WebSocket server authentication calls; the handler can set
	/// validCredentials.
	/// </summary>
	void FireAuthAttempt(long ConnectionID, string eventOrReq, string opName, string userInfo, string authInfo, string password, bool[] validCredentials);
	/// <summary>
	/// Both quota figures are long arrays, so the handler writes the available and used bytes.
	/// </summary>
	void FireQueryQuota(long ConnectionID, string resource, long[] availableBytes, long[] usedBytes);
	/// <summary>
	/// The handler can set handled for the given resource and URI.
	/// </summary>
	void FireBeforeRequest(long ConnectionID, string resource, string uri, bool[] handled);
	void FireExternalSign(long connectionID, string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	/// <summary>
	/// The three custom-verb calls share one signature, each with a writable status.
	/// </summary>
	void FireBeforeCustomRequest(long connectionID, string customVerb, string resource, int[] status);
	void FireCustomRequest(long connectionID, string customVerb, string resource, int[] status);
	void FireAfterCustomRequest(long connectionID, string customVerb, string resource, int[] status);
	/// <summary>
	/// Locking takes preStatus in the Before call and postStatus in the After call, while the lock
	/// call itself has no status slot.
	/// </summary>
	void FireBeforeLockObject(long connectionID, string resource, int[] preStatus);
	/// <summary>
	/// depth is an int and timeout a long; lockToken is the only writable output.
	/// </summary>
	void FireLockObject(long connectionID, string resource, string scope, bool shared, int depth, long timeout, string[] lockToken);
	void FireAfterLockObject(long connectionID, string resource, int[] postStatus);
	void FireBeforeRefreshLock(long connectionID, string resource, int[] preStatus);
	/// <summary>
	/// Refresh and unlock use a writable doOperation flag in place of a status code.
	/// </summary>
	void FireRefreshLock(long connectionID, string resource, string lockToken, long timeout, bool[] doOperation);
	void FireAfterRefreshLock(long connectionID, string resource, int[] postStatus);
	void FireBeforeUnlockObject(long connectionID, string resource, int[] preStatus);
	void FireUnlockObject(long connectionID, string resource, string lockToken, bool[] doOperation);
	void FireAfterUnlockObject(long connectionID, string resource, int[] postStatus);
	void FireBeforeCreateCollection(long connectionID, string resource, int[] preStatus);
	void FireCreateCollection(long connectionID, string resource, int[] status);
	/// <summary>
	/// The status array of this After call is named i, not postStatus.
	/// </summary>
	void FireAfterCreateCollection(long connectionID, string resource, int[] i);
	void FireBeforeCreateCalendar(long connectionID, string resource, int[] preStatus);
	void FireCreateCalendar(long connectionID, string resource, int[] status);
	void FireAfterCreateCalendar(long connectionID, string resource, int[] postStatus);
	void FireBeforeUploadObject(long connectionID, string resource, int[] preStatus);
	/// <summary>
	/// Takes the size and a download flag with the status, while FireWriteObject carries only the
	/// connection and a status.
	/// </summary>
	void FireUploadObject(long connectionID, string resource, long size, bool download, int[] status);
	void FireWriteObject(long connectionID, int[] status);
	/// <summary>
	/// The upload group has a Completed call in place of an After call, as does the download group.
	/// </summary>
	void FireUploadObjectCompleted(long connectionID, string resource, int[] status);
	void FireBeforeDownloadObject(long connectionID, string resource, int[] preStatus);
	/// <summary>
	/// Download takes the size and a preStatus array, and FireReadObject passes an int named i with
	/// a status.
	/// </summary>
	void FireDownloadObject(long connectionID, string resource, long size, int[] preStatus);
	void FireReadObject(long connectionID, int i, int[] status);
	void FireDownloadObjectCompleted(long connectionID, string resource, int[] status);
	void FireBeforeRemoveObject(long connectionID, string resource, int[] preStatus);
	void FireRemoveObject(long connectionID, string resource, int[] status);
	void FireAfterRemoveObject(long connectionID, string resource, int[] status);
	/// <summary>
	/// Rename and copy add a destination; their main calls also take overwrite, and copy also takes
	/// a depth.
	/// </summary>
	void FireBeforeRenameObject(long connectionID, string resource, string destination, int[] preStatus);
	void FireRenameObject(long connectionID, string resource, string destination, bool overwrite, int[] status);
	void FireAfterRenameObject(long connectionID, string resource, string destination, int[] status);
	void FireBeforeCopyObject(long connectionID, string resource, string destination, int[] preStatus);
	void FireCopyObject(long connectionID, string resource, string destination, bool overwrite, int depth, int[] status);
	void FireAfterCopyObject(long connectionID, string resource, string destination, int[] postStatus);
	void FireBeforeSetAttributes(long connectionID, string resource, int[] preStatus);
	/// <summary>
	/// Setting passes the attribute name, a value and attrMal, while clearing passes no value.
	/// </summary>
	void FireSetAttribute(long connectionID, string resource, string attrStr, string attrValue, string attrMal, int[] postStatus);
	void FireClearAttribute(long connectionID, string resource, string attrStr, string attrMal, int[] status);
	void FireAfterSetAttributes(long connectionID, string resource, int[] postStatus);
	void FireBeforeBrowse(long connectionID, string resource, int[] preStatus);
	/// <summary>
	/// subObjects is writable, includeHidden is passed by value, and the status array is named i.
	/// </summary>
	void FireListSubObjects(long connectionID, string resource, bool includeHidden, string[] subObjects, int[] i);
	void FireListAttributes(long connectionID, string resource, string[] attrStr);
	/// <summary>
	/// The attribute name comes with its namespace, and the handler writes attrValue and status.
	/// </summary>
	void FireReadAttribute(long connectionID, string resource, string attrStr, string attrNamespace, string[] attrValue, int[] status);
	void FireAfterBrowse(long connectionID, string resource, int[] postStatus);
	/// <summary>
	/// Reports a file error with an int i and no writable slot.
	/// </summary>
	void FireFileError(long connectionID, string resource, int i);
	void FireHeadersPrepared(long ConnectionID);

}
}
