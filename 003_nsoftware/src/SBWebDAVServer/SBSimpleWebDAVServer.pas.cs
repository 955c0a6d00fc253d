/*
 * Declares event signatures for a WebDAV server. It has a generic before-request hook and its
 * connection-aware variant, hooks for prepared headers, quota and UID uniqueness, and thirteen
 * Before/After pairs. The pairs cover removal, upload, download, collection and calendar creation,
 * copy, rename, lock, lock refresh, unlock, property read and write, and custom requests. Every
 * Before event hands back an int Action by ref and every After event an int StatusCode by ref, so
 * the handler steers the request and its resulting status.
 */
using System;
using System.IO;
using SBWebDAVCommon;
using SBUtils;
using SBHTTPSServer;
using SBStringList;
using SBASN1;
using SBSymmetricCrypto;
using SBConstants;
using SBX509;
using SBVCard;

namespace SBWebDAVServer
{
//type
	public delegate void TSBWebDAVBeforeRequestEvent(object Sender, TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase);

	/// <summary>
	/// Adds ConnectionId to the generic before-request signature. Accept, StatusCode and
	/// ReasonPhrase come back by ref, so the handler can turn the request down with its own status.
	/// </summary>
	public delegate void TSBSimpleWebDAVBeforeRequestEvent(object Sender, long ConnectionId, TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase);

	/// <summary>
	/// Receives the prepared header list along with the connection id.
	/// </summary>
	public delegate void TSBSimpleWebDAVPreparedHeadersEvent(object Sender, long ConnectionId, TElStringList Headers);

	/// <summary>
	/// Available and Used come back by ref as longs for the given Username.
	/// </summary>
	public delegate void TSBSimpleWebDAVQueryQuotaEvent(object Sender, long ConnectionId, string Username, ref long Available, ref long Used);

	public delegate void TSBWebDAVBeforeRemoveResourceEvent(object Sender, string Path, ref int Action);

	/// <summary>
	/// Path is by ref here, unlike most other Before events, so a handler can change the upload
	/// target.
	/// </summary>
	public delegate void TSBWebDAVBeforeUploadResourceEvent(object Sender, ref string Path, ref int Action);

	/// <summary>
	/// Path is by ref here too, so the download source can be replaced.
	/// </summary>
	public delegate void TSBWebDAVBeforeDownloadResourceEvent(object Sender, ref string Path, ref int Action);

	public delegate void TSBWebDAVBeforeCreateCollectionEvent(object Sender, string Path, ref int Action);

	public delegate void TSBWebDAVBeforeCreateCalendarEvent(object Sender, string Path, ref int Action);

	/// <summary>
	/// Copy and rename pass both OldName and NewName.
	/// </summary>
	public delegate void TSBWebDAVBeforeCopyResourceEvent(object Sender, string OldName, string NewName, ref int Action);

	public delegate void TSBWebDAVBeforeRenameResourceEvent(object Sender, string OldName, string NewName, ref int Action);

	public delegate void TSBWebDAVBeforeLockResourceEvent(object Sender, string Path, ref int Action);

	public delegate void TSBWebDAVBeforeRefreshLockEvent(object Sender, string Path, ref int Action);

	public delegate void TSBWebDAVBeforeUnlockResourceEvent(object Sender, string Path, ref int Action);

	public delegate void TSBWebDAVBeforeReadPropertiesEvent(object Sender, string Path, ref int Action);

	public delegate void TSBWebDAVBeforeWritePropertiesEvent(object Sender, string Path, ref int Action);

	/// <summary>
	/// The custom-request pair is the only one that also passes RequestMethod.
	/// </summary>
	public delegate void TSBWebDAVBeforeCustomRequestEvent(object Sender, string RequestMethod, string Path, ref int Action);

	public delegate void TSBWebDAVAfterRemoveResourceEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterUploadResourceEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterDownloadResourceEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterCreateCollectionEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterCreateCalendarEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterCopyResourceEvent(object Sender, string OldName, string NewName, ref int StatusCode);

	public delegate void TSBWebDAVAfterRenameResourceEvent(object Sender, string OldName, string NewName, ref int StatusCode);

	public delegate void TSBWebDAVAfterLockResourceEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterRefreshLockEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterUnlockResourceEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterReadPropertiesEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterWritePropertiesEvent(object Sender, string Path, ref int StatusCode);

	public delegate void TSBWebDAVAfterCustomRequestEvent(object Sender, string RequestMethod, string Path, ref int StatusCode);

	/// <summary>
	/// Unique is by ref, and the handler sets it after checking URL, Principal and PropList.
	/// </summary>
	public delegate void TSBCheckUIDUniquenessEvent(object Sender, string URL, TElWebDAVPrincipal Principal, TElDirInfoPropertiesList PropList, ref bool Unique);
} // namespace SBWebDAVServer
