/*
 * Connects a WebDAV server library to a worker thread, so that the worker decides how each request
 * is handled. CreateServer builds the library server and HookEvents subscribes one handler per
 * library event. Each handler passes the event to the matching Fire method on FWorker, keyed by
 * connection id, and copies any ref values back after the call. File data moves through
 * per-connection buffers in FE: uploaded chunks are stored there for the worker to read, and
 * download chunks are taken from what the worker stores with SetClientBuffer. Users are kept in
 * fields and copied into the library at Start.
 */
using System;
using System.IO;
using SBHTTPSConstants;
using SBHTTPSServer;
using SBSSLServer;
using SBStringList;
using SBWebDAVCommon;
using SBWebDAVServer;
namespace sbx240J
{
	/// <summary>
	/// Holds its own copies of users, the map and per-connection buffers, and turns library
	/// callbacks into worker events. With no worker attached, every handler leaves the library's
	/// ref and out values as they came in, except HandleReadResource, which sets bytesRead to 0.
	/// </summary>
	public class CWebDAVServer : CSSLServer
	{
		/// <summary>
		/// Typed reference to the library server made in CreateServer; HookEvents, the setters and
		/// Start/Stop all read it.
		/// </summary>
		protected TElSimpleWebDAVServer FServer;
		/// <summary>
		/// User list owned by this component; SetUsers copies into it rather than keeping the
		/// caller's object.
		/// </summary>
		protected CUserManagementEntries FUsers;
		/// <summary>
		/// What GetUsers returns: either FUsers or null after SetUsers(null), never a
		/// caller-supplied list.
		/// </summary>
		protected CUserManagementEntries FUserManagement;
		/// <summary>
		/// Map passed to FAu.SetFileEntry; SetMap replaces it with a fresh copy.
		/// </summary>
		protected CWebDAVMapEntries FMap;
		protected CAuthHandling FAu;
		/// <summary>
		/// Per-connection byte buffers, keyed by connection id and a name that is always "" in this
		/// class; the read and write handlers and Get/SetClientBuffer share them.
		/// </summary>
		protected CResourceHandling FE;
		/// <summary>
		/// Clears owned state and subscribes the handlers. The constructor creates FUsers, FAu and
		/// FE before calling this, because it clears all three. HookEvents dereferences FServer, so
		/// CreateServer must already have run.
		/// </summary>
		private void InitDefaults()
		{
			FUsers.Clear();
			FAu.Clear();
			FE.Clear();
			// Separator that the worker's name lists are split on in HandleListSubresources and
			// HandleListProperties; for example "a.txt\r\nsub" splits into two entries.
			FLineSeparator = "\r\n";
			HookEvents();
		}
		/// <summary>
		/// Factory override: creates the WebDAV server, keeps it typed in FServer, and returns it
		/// as the SSL base type.
		/// </summary>
		protected override TElSimpleSSLServer CreateServer()
		{
			TElSimpleSSLServer server = new TElSimpleWebDAVServer();
			FServer = server as TElSimpleWebDAVServer;
			// Makes the library remove a resource's stored properties along with the resource when
			// it is deleted.
			FServer.DeleteWithProperties = true;
			return server;
		}
		/// <summary>
		/// Accepts only a CWorkerManagerThread as the worker. With any other owner FWorker keeps
		/// its previous value, so while it is null the handlers do nothing.
		/// </summary>
		protected override void AssignWorker(object owner, object data)
		{
			if (owner is CWorkerManagerThread)
			{
				FWorker = (CWorkerManagerThread)owner;
			}
		}
		/// <summary>
		/// Virtual so a subclass can add or change subscriptions. Each event has its own handler,
		/// and each handler forwards to one Fire method on the worker.
		/// </summary>
		protected virtual void HookEvents()
		{
			FServer.OnQueryQuota += new TSBSimpleWebDAVQueryQuotaEvent(HandleQueryQuota);
			FServer.OnAuthAttempt += new TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
			FServer.OnBeforeRequest += new TSBSimpleWebDAVBeforeRequestEvent(HandleBeforeRequest);
			FServer.OnPreparedHeaders += new TSBSimpleWebDAVPreparedHeadersEvent(HandlePreparedHeaders);
			FServer.OnBeforeCustomRequest += new TSBWebDAVBeforeCustomRequestEvent(HandleBeforeCustomRequest);
			FServer.OnCustomRequest += new TSBWebDAVCustomRequestEvent(HandleCustomRequest);
			FServer.OnAfterCustomRequest += new TSBWebDAVAfterCustomRequestEvent(HandleAfterCustomRequest);
			FServer.OnBeforeLockResource += new TSBWebDAVBeforeLockResourceEvent(HandleBeforeLockResource);
			FServer.OnLockResource += new TSBWebDAVLockResourceEvent(HandleLockResource);
			FServer.OnAfterLockResource += new TSBWebDAVAfterLockResourceEvent(HandleAfterLockResource);
			FServer.OnBeforeRefreshLock += new TSBWebDAVBeforeRefreshLockEvent(HandleBeforeRefreshLock);
			FServer.OnRefreshLock += new TSBWebDAVRefreshLockEvent(HandleRefreshLock);
			FServer.OnAfterRefreshLock += new TSBWebDAVAfterRefreshLockEvent(HandleAfterRefreshLock);
			FServer.OnBeforeUnlockResource += new TSBWebDAVBeforeUnlockResourceEvent(HandleBeforeUnlockResource);
			FServer.OnUnlockResource += new TSBWebDAVUnlockResourceEvent(HandleUnlockResource);
			FServer.OnAfterUnlockResource += new TSBWebDAVAfterUnlockResourceEvent(HandleAfterUnlockResource);
			FServer.OnBeforeCreateCollection += new TSBWebDAVBeforeCreateCollectionEvent(HandleBeforeCreateCollection);
			FServer.OnCreateCollection += new TSBWebDAVCreateCollectionEvent(HandleCreateCollection);
			FServer.OnAfterCreateCollection += new TSBWebDAVAfterCreateCollectionEvent(HandleAfterCreateCollection);
			FServer.OnBeforeCreateCalendar += new TSBWebDAVBeforeCreateCalendarEvent(HandleBeforeCreateCalendar);
			FServer.OnCreateCalendar += new TSBWebDAVCreateCalendarEvent(HandleCreateCalendar);
			FServer.OnAfterCreateCalendar += new TSBWebDAVAfterCreateCalendarEvent(HandleAfterCreateCalendar);
			FServer.OnBeforeRenameResource += new TSBWebDAVBeforeRenameResourceEvent(HandleBeforeRenameResource);
			FServer.OnRenameResource += new TSBWebDAVRenameResourceEvent(HandleRenameResource);
			FServer.OnAfterRenameResource += new TSBWebDAVAfterRenameResourceEvent(HandleAfterRenameResource);
			FServer.OnBeforeCopyResource += new TSBWebDAVBeforeCopyResourceEvent(HandleBeforeCopyResource);
			FServer.OnCopyResource += new TSBWebDAVCopyResourceEvent(HandleCopyResource);
			FServer.OnAfterCopyResource += new TSBWebDAVAfterCopyResourceEvent(HandleAfterCopyResource);
			FServer.OnBeforeRemoveResource += new TSBWebDAVBeforeRemoveResourceEvent(HandleBeforeRemoveResource);
			FServer.OnRemoveResource += new TSBWebDAVRemoveResourceEvent(HandleRemoveResource);
			FServer.OnAfterRemoveResource += new TSBWebDAVAfterRemoveResourceEvent(HandleAfterRemoveResource);
			FServer.OnBeforeDownloadResource += new TSBWebDAVBeforeDownloadResourceEvent(HandleBeforeDownloadResource);
			FServer.OnDownloadResource += new TSBWebDAVDownloadResourceEvent(HandleDownloadResource);
			FServer.OnReadResource += new TSBWebDAVReadResourceEvent(HandleReadResource);
			FServer.OnDownloadResourceCompleted += new TSBWebDAVDownloadResourceCompletedEvent(HandleDownloadResourceCompleted);
			FServer.OnBeforeUploadResource += new TSBWebDAVBeforeUploadResourceEvent(HandleBeforeUploadResource);
			FServer.OnUploadResource += new TSBWebDAVUploadResourceEvent(HandleUploadResource);
			FServer.OnWriteResource += new TSBWebDAVWriteResourceEvent(HandleWriteResource);
			FServer.OnUploadResourceCompleted += new TSBWebDAVUploadResourceCompletedEvent(HandleUploadResourceCompleted);
			FServer.OnListSubresources += new TSBWebDAVListSubresourcesEvent(HandleListSubresources);
			FServer.OnListProperties += new TSBWebDAVListPropertiesEvent(HandleListProperties);
			FServer.OnBeforeWriteProperties += new TSBWebDAVBeforeWritePropertiesEvent(HandleBeforeWriteProperties);
			FServer.OnWriteProperty += new TSBWebDAVWritePropertyEvent(HandleWriteProperty);
			FServer.OnAfterWriteProperties += new TSBWebDAVAfterWritePropertiesEvent(HandleAfterWriteProperties);
			FServer.OnBeforeReadProperties += new TSBWebDAVBeforeReadPropertiesEvent(HandleBeforeReadProperties);
			FServer.OnReadProperty += new TSBWebDAVReadPropertyEvent(HandleReadProperty);
			FServer.OnAfterReadProperties += new TSBWebDAVAfterReadPropertiesEvent(HandleAfterReadProperties);
			FServer.OnRemoveProperty += new TSBWebDAVRemovePropertyEvent(HandleRemoveProperty);
		}
		/// <summary>
		/// Reads the status code a worker may have set on the connection thread; any sender that is
		/// not a WebDAV server thread yields 0, which the after-handlers treat as no override.
		/// </summary>
		protected int GetUserStatusCode(object sender)
		{
			int result;
			if (sender is TElSimpleWebDAVServerThread)
			{
				result = (sender as TElSimpleWebDAVServerThread).UserStatusCode;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Writes the override code on the sender thread; for other sender types the call is
		/// ignored.
		/// </summary>
		protected void SetUserStatusCode(object sender, int statusCode)
		{
			if (sender is TElSimpleWebDAVServerThread)
			{
				(sender as TElSimpleWebDAVServerThread).UserStatusCode = statusCode;
			}
		}
		/// <summary>
		/// Finds the thread for a connection id and sets its override code; DoSetConfig calls this
		/// for the "HTTPStatusCode" setting. If no thread matches, nothing changes.
		/// </summary>
		protected void SetUserStatusCodeForConnection(long connectionId, int statusCode)
		{
			int count = FServer.ThreadCount;
			for (int i = 0; i < count; i++)
			{
				TElSimpleWebDAVServerThread thread = FServer[i] as TElSimpleWebDAVServerThread;
				if (thread.ConnectionId == connectionId)
				{
					thread.UserStatusCode = statusCode;
					// Only the first thread with a matching id is updated.
					break;
				}
			}
		}
		/// <summary>
		/// The library's allow value is the starting value the worker sees; the worker's answer,
		/// read back from the array holder, becomes the result.
		/// </summary>
		protected virtual void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
		{
			bool[] allowed = Utils.BoolRef(allow);
			if (FWorker != null)
			{
				(FWorker as CWorkerManagerThread).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowed);
			}
			allow = Utils.BoolValue(allowed);
		}
		/// <summary>
		/// Both quota values go to the worker as array holders and are copied back only when a
		/// worker is attached.
		/// </summary>
		protected virtual void HandleQueryQuota(object sender, long connectionId, string user, ref long available, ref long used)
		{
			if (FWorker != null)
			{
				long[] availableRef = Utils.LongRef(available);
				long[] usedRef = Utils.LongRef(used);
				(FWorker as CWorkerManagerThread).FireQueryQuota(connectionId, user, availableRef, usedRef);
				available = Utils.LongValue(availableRef);
				used = Utils.LongValue(usedRef);
			}
		}
		/// <summary>
		/// Lets the worker accept or reject a request by method name and URL; when rejected, the
		/// reply becomes 405 Method Not Allowed.
		/// </summary>
		protected void HandleBeforeRequest(object sender, long connectionId, TElHTTPServerRequestParams request, ref bool accept, ref int statusCode, ref string statusText)
		{
			string method = null;
			if (FWorker != null)
			{
				bool[] accepted = Utils.BoolRef(accept);
				// Turns the library's method enum into a name for the worker. A value with no case
				// here leaves method null.
				switch (request.Method)
				{
				case TSBHTTPMethod.mtGet:
					method = "GET";
					break;
				case TSBHTTPMethod.mtPost:
					method = "POST";
					break;
				case TSBHTTPMethod.mtHead:
					method = "HEAD";
					break;
				case TSBHTTPMethod.mtOptions:
					method = "OPTIONS";
					break;
				case TSBHTTPMethod.mtDelete:
					method = "DELETE";
					break;
				case TSBHTTPMethod.mtTrace:
					method = "TRACE";
					break;
				case TSBHTTPMethod.mtPut:
					method = "PUT";
					break;
				case TSBHTTPMethod.mtConnect:
					method = "CONNECT";
					break;
				// For custom methods the request's own method string is passed, so the worker sees
				// the verb the client sent.
				case TSBHTTPMethod.mtCustom:
					method = request.CustomMethod;
					break;
				}
				(FWorker as CWorkerManagerThread).FireBeforeRequest(connectionId, method, request.URL, accepted);
				accept = Utils.BoolValue(accepted);
				// Status fields are written only on rejection, so an accepted request keeps
				// whatever code the library chose.
				if (!accept)
				{
					statusCode = 405;
					statusText = "Method Not Allowed";
				}
			}
		}
		/// <summary>
		/// Only the connection id reaches the worker; the prepared header list itself is not
		/// passed.
		/// </summary>
		protected virtual void HandlePreparedHeaders(object sender, long connectionId, TElStringList headers)
		{
			if (FWorker != null)
			{
				(FWorker as CWorkerManagerThread).FireHeadersPrepared(connectionId);
			}
		}
		/// <summary>
		/// Before-handlers pass the action value through unconverted. The main handlers convert
		/// with ToActionCode and FromActionCode instead.
		/// </summary>
		protected void HandleBeforeCustomRequest(object sender, string url, string method, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeCustomRequest(GetConnectionId(sender), url, method, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// The action is turned into the worker's code before the call and back into the library's
		/// code afterwards.
		/// </summary>
		protected void HandleCustomRequest(object sender, string url, string method, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireCustomRequest(GetConnectionId(sender), url, method, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		/// <summary>
		/// After-handler pattern, repeated for lock, refresh, unlock, collection, calendar, rename,
		/// copy, remove, browse and set-attributes: clear the thread's override, fire, then pick
		/// the final code.
		/// </summary>
		protected void HandleAfterCustomRequest(object sender, string url, string method, ref int statusCode)
		{
			if (FWorker != null)
			{
				// Clearing first stops a code set during an earlier request on the same thread
				// from overriding this one.
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterCustomRequest(GetConnectionId(sender), url, method, codes);
				// A nonzero code set on this connection during the event, for example through the
				// "HTTPStatusCode" config setting, wins over the worker's returned code.
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					// With no override, the worker's code and the library's code are combined by
					// MergeStatusCode.
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		/// <summary>
		/// The lock request goes to the worker as a "before" event with the raw action value.
		/// </summary>
		protected void HandleBeforeLockResource(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeLockObject(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		protected void HandleLockResource(object sender, string url, string owner, TSBWebDAVLockScope scope, TSBWebDAVDepth depth, long timeout, ref string lockToken)
		{
			if (FWorker != null)
			{
				// The worker can supply the lock token. The scope reaches it as a flag that is
				// true only when scope is the enum's zero value, and depth is converted to an int
				// by DepthToInt.
				string[] tokens = Utils.StrRef(lockToken);
				(FWorker as CWorkerManagerThread).FireLockObject(GetConnectionId(sender), url, owner, scope == default(TSBWebDAVLockScope), WebDAVUtils.DepthToInt(depth), timeout, tokens);
				lockToken = Utils.StrValue(tokens);
			}
		}
		/// <summary>
		/// Same override-then-merge steps as HandleAfterCustomRequest.
		/// </summary>
		protected void HandleAfterLockResource(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterLockObject(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeRefreshLock(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeRefreshLock(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// The worker reports whether the refresh succeeded through a bool holder that starts at
		/// the library's value.
		/// </summary>
		protected void HandleRefreshLock(object sender, string url, string lockToken, long timeout, ref bool success)
		{
			if (FWorker != null)
			{
				bool[] results = Utils.BoolRef(success);
				(FWorker as CWorkerManagerThread).FireRefreshLock(GetConnectionId(sender), url, lockToken, timeout, results);
				success = Utils.BoolValue(results);
			}
		}
		protected void HandleAfterRefreshLock(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterRefreshLock(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeUnlockResource(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeUnlockObject(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// Same bool round trip as HandleRefreshLock, with the token to be removed.
		/// </summary>
		protected void HandleUnlockResource(object sender, string url, string lockToken, ref bool success)
		{
			if (FWorker != null)
			{
				bool[] results = Utils.BoolRef(success);
				(FWorker as CWorkerManagerThread).FireUnlockObject(GetConnectionId(sender), url, lockToken, results);
				success = Utils.BoolValue(results);
			}
		}
		/// <summary>
		/// Same override-then-merge steps as HandleAfterCustomRequest.
		/// </summary>
		protected void HandleAfterUnlockResource(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterUnlockObject(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeCreateCollection(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeCreateCollection(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		protected void HandleCreateCollection(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireCreateCollection(GetConnectionId(sender), url, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleAfterCreateCollection(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterCreateCollection(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeCreateCalendar(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeCreateCalendar(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		protected void HandleCreateCalendar(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireCreateCalendar(GetConnectionId(sender), url, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleAfterCreateCalendar(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterCreateCalendar(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeRenameResource(object sender, string url, string newUrl, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeRenameObject(GetConnectionId(sender), url, newUrl, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// The overwrite flag is passed through as given; the action is converted both ways.
		/// </summary>
		protected void HandleRenameResource(object sender, string url, string newUrl, bool overwrite, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireRenameObject(GetConnectionId(sender), url, newUrl, overwrite, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleAfterRenameResource(object sender, string url, string newUrl, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterRenameObject(GetConnectionId(sender), url, newUrl, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeCopyResource(object sender, string url, string destinationUrl, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeCopyObject(GetConnectionId(sender), url, destinationUrl, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// Depth is converted to an int by DepthToInt before being passed to the worker, as for
		/// locks.
		/// </summary>
		protected void HandleCopyResource(object sender, string url, string destinationUrl, bool overwrite, TSBWebDAVDepth depth, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireCopyObject(GetConnectionId(sender), url, destinationUrl, overwrite, WebDAVUtils.DepthToInt(depth), actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleAfterCopyResource(object sender, string url, string destinationUrl, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterCopyObject(GetConnectionId(sender), url, destinationUrl, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		protected void HandleBeforeRemoveResource(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeRemoveObject(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		protected void HandleRemoveResource(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireRemoveObject(GetConnectionId(sender), url, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleAfterRemoveResource(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterRemoveObject(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		/// <summary>
		/// url is a ref parameter, but the worker receives it by value, so this handler never
		/// changes the library's url.
		/// </summary>
		protected void HandleBeforeDownloadResource(object sender, ref string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeDownloadObject(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// The offset at which the download starts is passed to the worker unchanged.
		/// </summary>
		protected void HandleDownloadResource(object sender, string url, long offset, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireDownloadObject(GetConnectionId(sender), url, offset, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		/// <summary>
		/// Reading works through the per-connection buffer store. During FireReadObject the worker
		/// fills the buffer, via SetClientBuffer, with the data for this chunk. Up to count bytes of what
		/// it stored are copied into the library's buffer; bytesRead is the number copied. If nothing was
		/// stored, or no worker is attached, bytesRead is 0.
		/// </summary>
		protected void HandleReadResource(object sender, ref byte[] buffer, int count, out int bytesRead, ref int action)
		{
			bytesRead = 0;
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				try
				{
					(FWorker as CWorkerManagerThread).FireReadObject(GetConnectionId(sender), count, actions);
					// Reads what the worker stored for this connection during FireReadObject.
					byte[] data = FE.GetBuffer(GetConnectionId(sender), "");
					int length;
					if (data != null)
					{
						length = data.Length;
					}
					else
					{
						length = 0;
					}
					// Example: with 10000 bytes stored and count 4096, bytesRead is 4096; with 100
					// stored, it is 100.
					bytesRead = Math.Min(length, count);
					// The copy takes at most count bytes of the stored data.
					SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, bytesRead);
					action = ResultUtils.FromActionCode(Utils.IntValue(actions));
				}
				finally
				{
					// Runs even when the worker throws, so the connection's buffer slot is
					// released on every path.
					FE.ReleaseBuffer(GetConnectionId(sender), "");
				}
			}
		}
		/// <summary>
		/// Tells the worker the download has finished; the action is converted both ways.
		/// </summary>
		protected void HandleDownloadResourceCompleted(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireDownloadObjectCompleted(GetConnectionId(sender), url, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleBeforeUploadResource(object sender, ref string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeUploadObject(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// Tells the worker an upload is starting, with its size and a mode flag.
		/// </summary>
		protected void HandleUploadResource(object sender, string url, long size, uint mode, ref int action)
		{
			if (FWorker != null)
			{
				// The worker's flag is true only when mode equals 2; any other mode value gives
				// false.
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireUploadObject(GetConnectionId(sender), url, size, mode == 2, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		/// <summary>
		/// Makes an uploaded chunk available to the worker: the data goes into FE before the event,
		/// so a GetClientBuffer call during FireWriteObject returns it.
		/// </summary>
		protected void HandleWriteResource(object sender, byte[] data, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				int length;
				if (data != null)
				{
					length = data.Length;
				}
				else
				{
					length = 0;
				}
				// A null chunk is stored with length 0.
				FE.SetBuffer(GetConnectionId(sender), "", data, 0, length);
				try
				{
					(FWorker as CWorkerManagerThread).FireWriteObject(GetConnectionId(sender), actions);
				}
				finally
				{
					// Release runs in finally, so the buffer is dropped even if the worker throws.
					// When it throws, action is not updated.
					FE.ReleaseBuffer(GetConnectionId(sender), "");
				}
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleUploadResourceCompleted(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireUploadObjectCompleted(GetConnectionId(sender), url, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		/// <summary>
		/// Property reads are reported to the worker as browse events; this is the "before" event,
		/// using the raw action value.
		/// </summary>
		protected void HandleBeforeReadProperties(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeBrowse(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// The worker returns sub-resource names as one string joined by FLineSeparator; the names
		/// are added to the library's list.
		/// </summary>
		protected void HandleListSubresources(object sender, string url, bool recursive, TElStringList list, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				string[] names = Utils.StrRef("");
				(FWorker as CWorkerManagerThread).FireListSubObjects(GetConnectionId(sender), url, recursive, names, actions);
				int result = Utils.IntValue(actions);
				// Names are added only when the worker's code is 1; with any other code the list
				// is left untouched, but the action is still converted back.
				if (result == 1)
				{
					// A null split result counts as zero lines, so nothing is added.
					string[] lines = Utils.SplitString(Utils.StrValue(names), FLineSeparator, true);
					int count = lines != null ? lines.Length : 0;
					for (int i = 0; i < count; i++)
					{
						list.Add(lines[i]);
					}
				}
				action = ResultUtils.FromActionCode(result);
			}
		}
		/// <summary>
		/// Same split-and-add steps as HandleListSubresources, but with no action code, so the
		/// names are always added.
		/// </summary>
		protected void HandleListProperties(object sender, string url, TElStringList list)
		{
			if (FWorker != null)
			{
				string[] names = Utils.StrRef("");
				(FWorker as CWorkerManagerThread).FireListAttributes(GetConnectionId(sender), url, names);
				string[] lines = Utils.SplitString(Utils.StrValue(names), FLineSeparator, true);
				int count = lines != null ? lines.Length : 0;
				for (int i = 0; i < count; i++)
				{
					list.Add(lines[i]);
				}
			}
		}
		/// <summary>
		/// The value sent back to the library is what the worker put in a holder that starts as "",
		/// not the incoming value.
		/// </summary>
		protected void HandleReadProperty(object sender, string url, string propertyNamespace, string propertyName, ref string value, ref int action)
		{
			if (FWorker != null)
			{
				// Because the holder starts empty, the incoming value is always replaced by the
				// worker's value or by what StrValue returns for the unchanged holder.
				string[] values = Utils.StrRef("");
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireReadAttribute(GetConnectionId(sender), url, propertyNamespace, propertyName, values, actions);
				value = Utils.StrValue(values);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		/// <summary>
		/// End of a property read, reported as the after-browse event with the usual
		/// override-then-merge steps.
		/// </summary>
		protected void HandleAfterReadProperties(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterBrowse(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		/// <summary>
		/// Start of property writes, reported as before-set-attributes with the raw action value.
		/// </summary>
		protected void HandleBeforeWriteProperties(object sender, string url, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(action);
				(FWorker as CWorkerManagerThread).FireBeforeSetAttributes(GetConnectionId(sender), url, actions);
				action = Utils.IntValue(actions);
			}
		}
		/// <summary>
		/// Each written property is passed with its namespace, name and value; the action is
		/// converted both ways.
		/// </summary>
		protected void HandleWriteProperty(object sender, string url, string propertyNamespace, string propertyName, string value, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireSetAttribute(GetConnectionId(sender), url, propertyNamespace, propertyName, value, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		/// <summary>
		/// A removed property is reported to the worker as clearing an attribute.
		/// </summary>
		protected void HandleRemoveProperty(object sender, string url, string propertyNamespace, string propertyName, ref int action)
		{
			if (FWorker != null)
			{
				int[] actions = Utils.IntRef(ResultUtils.ToActionCode(action));
				(FWorker as CWorkerManagerThread).FireClearAttribute(GetConnectionId(sender), url, propertyNamespace, propertyName, actions);
				action = ResultUtils.FromActionCode(Utils.IntValue(actions));
			}
		}
		protected void HandleAfterWriteProperties(object sender, string url, ref int statusCode)
		{
			if (FWorker != null)
			{
				SetUserStatusCode(sender, 0);
				int[] codes = Utils.IntRef(ResultUtils.ToStatusCode(statusCode));
				(FWorker as CWorkerManagerThread).FireAfterSetAttributes(GetConnectionId(sender), url, codes);
				int userCode = GetUserStatusCode(sender);
				if (userCode != 0)
				{
					statusCode = userCode;
				}
				else
				{
					statusCode = ResultUtils.MergeStatusCode(Utils.IntValue(codes), statusCode);
				}
			}
		}
		/// <summary>
		/// Returns null after SetUsers(null), even though FUsers still exists.
		/// </summary>
		public CUserManagementEntries GetUsers()
		{
			return FUserManagement;
		}
		/// <summary>
		/// Copies the given users into FUsers; the caller's object is never kept.
		/// </summary>
		public void SetUsers(CUserManagementEntries value)
		{
			// Skips work when the same object comes back, such as the value GetUsers returned.
			// Without this check, FUsers would be assigned into itself, and a second null would
			// clear it again.
			if (!ReferenceEquals(value, FUserManagement))
			{
				if (value != null)
				{
					// After copying, FUserManagement points at the owned list, so a later GetUsers
					// returns FUsers.
					FUsers.Assign(value);
					FUserManagement = FUsers;
				}
				else
				{
					// Null empties the owned list and makes GetUsers return null until a list is
					// set again.
					FUsers.Clear();
					FUserManagement = null;
				}
			}
		}
		/// <summary>
		/// The document root, metadata root and realm are read and written directly on the library
		/// server, so they are not kept in this class.
		/// </summary>
		public string GetDocumentRoot()
		{
			return FServer.DocumentRoot;
		}
		public void SetDocumentRoot(string value)
		{
			FServer.DocumentRoot = value;
		}
		public string GetMetadataRoot()
		{
			return FServer.MetadataRoot;
		}
		public void SetMetadataRoot(string value)
		{
			FServer.MetadataRoot = value;
		}
		public string GetAuthRealm()
		{
			return FServer.AuthRealm;
		}
		public void SetAuthRealm(string value)
		{
			FServer.AuthRealm = value;
		}
		/// <summary>
		/// Bit flags: 1 for Basic and 2 for Digest. For example, both enabled gives 3.
		/// </summary>
		public int GetAuthTypes()
		{
			int result = 0;
			if (FServer.AuthBasic)
			{
				result |= 1;
			}
			if (FServer.AuthDigest)
			{
				result |= 2;
			}
			return result;
		}
		/// <summary>
		/// Each bit is tested on its own. For example, 2 turns Basic off and Digest on, and 0 turns
		/// both off.
		/// </summary>
		public void SetAuthTypes(int value)
		{
			FServer.AuthBasic = (value & 1) == 1;
			FServer.AuthDigest = (value & 2) == 2;
		}
		/// <summary>
		/// The library holds milliseconds and this class exposes seconds; integer division
		/// truncates, so 1500 ms reads back as 1.
		/// </summary>
		public int GetMetadataFlushTimeout()
		{
			return FServer.MetadataFlushTimeout / 1000;
		}
		/// <summary>
		/// Seconds are multiplied by 1000. Inputs above 2147483 exceed the int range once
		/// multiplied.
		/// </summary>
		public void SetMetadataFlushTimeout(int value)
		{
			FServer.MetadataFlushTimeout = value * 1000;
		}
		public CWebDAVMapEntries GetMap()
		{
			return FMap;
		}
		/// <summary>
		/// Replaces the map with a private copy of value; passing null leaves FMap null.
		/// </summary>
		public void SetMap(CWebDAVMapEntries value)
		{
			// The current map is freed first, so the new copy never shares storage with the old
			// one.
			object map = FMap;
			Utils.FreeAndNil(ref map);
			FMap = (CWebDAVMapEntries)map;
			if (value != null)
			{
				FMap = new CWebDAVMapEntries();
				FMap.Assign(value);
			}
		}
		/// <summary>
		/// No settings of its own to read; every name goes to the base class.
		/// </summary>
		protected override string DoGetConfig(string name)
		{
			return base.DoGetConfig(name);
		}
		/// <summary>
		/// Handles "HTTPStatusCode", which sets the override code that the after-handlers read for
		/// one connection.
		/// </summary>
		protected override void DoSetConfig(string name, string value)
		{
			string[] parts = Utils.ParseIndexedName(name);
			int count = parts != null ? parts.Length : 0;
			// A name that does not parse into exactly two parts returns here without reaching
			// base.DoSetConfig, so such names are ignored.
			if (count != 2)
			{
				return;
			}
			string propertyName = parts[0];
			long connectionId;
			// An empty or non-numeric index becomes -1, so only a thread whose ConnectionId is -1
			// would be updated.
			if (parts[1] != null && parts[1].Length > 0)
			{
				connectionId = SBStrUtils.__Global.StrToInt64Def(parts[1], -1L);
			}
			else
			{
				connectionId = -1L;
			}
			if (Utils.SameText(propertyName, "HTTPStatusCode"))
			{
				// A value that does not parse becomes 0, which the after-handlers read as no
				// override.
				SetUserStatusCodeForConnection(connectionId, GetClassInfo().StrToInt(value, 0));
			}
			else
			{
				base.DoSetConfig(name, value);
			}
		}
		/// <summary>
		/// Base state is reset first, then this class's defaults, which clear users, FAu and FE and
		/// subscribe the handlers again.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			InitDefaults();
		}
		/// <summary>
		/// Creates the owned objects before InitDefaults, which clears them.
		/// </summary>
		public CWebDAVServer(object owner, object data)
			: base(owner, data)
		{
			FUsers = new CUserManagementEntries();
			FUserManagement = FUsers;
			FAu = new CAuthHandling();
			FE = new CResourceHandling();
			InitDefaults();
		}
		/// <summary>
		/// Frees FUsers, FE and FAu, in that order, before the base teardown; the fields are left
		/// holding what FreeAndNil returns.
		/// </summary>
		public override void Destroy()
		{
			object value = FUsers;
			Utils.FreeAndNil(ref value);
			FUsers = (CUserManagementEntries)value;
			value = FE;
			Utils.FreeAndNil(ref value);
			FE = (CResourceHandling)value;
			value = FAu;
			Utils.FreeAndNil(ref value);
			FAu = (CAuthHandling)value;
			base.Destroy();
		}
		/// <summary>
		/// Copies the configured users into the library just before starting, so any user changes
		/// take effect at the next Start.
		/// </summary>
		public override void Start()
		{
			// The uniqueness setting is applied before any user is added.
			FServer.Users.UniqueUsernames = FUsers.GetUniqueUsernames();
			// Clearing first means repeated starts do not add the same users twice.
			FServer.Users.Clear();
			int count = FUsers.Count;
			for (int i = 0; i < count; i++)
			{
				FServer.Users.AddUniversalUser(FUsers.GetEntry(i).User);
			}
			// Posts the before-start server message, then the base class starts the server.
			PostServerMessage(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", FSrvMsgInfos);
			base.Start();
		}
		/// <summary>
		/// Posts the before-stop message and flushes metadata before the base class stops the
		/// server.
		/// </summary>
		public override void Stop()
		{
			PostServerMessage(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", FSrvMsgInfos);
			// Flushing here writes out metadata the library still holds before the server stops.
			FServer.FlushMetadata();
			base.Stop();
		}
		/// <summary>
		/// Called by the worker during read and write events to see this connection's buffer;
		/// during a write it holds the chunk stored by HandleWriteResource.
		/// </summary>
		[ReflectedMethod("GetClientBuffer")]
		public byte[] GetClientBuffer(long connectionId)
		{
			return FE.GetBuffer(connectionId, "");
		}
		public void GetRequestStream(long connectionId, string requestFilter, Stream stream)
		{
		}
		public byte[] GetRequestBytes(long connectionId, string requestFilter)
		{
			return Utils.EmptyBytes();
		}
		public string GetRequestHeader(long connectionId, string headerName)
		{
			return "";
		}
		public string GetRequestString(long connectionId, string requestFilter)
		{
			return "";
		}
		/// <summary>
		/// Asks the library for a header already set on the connection's response.
		/// </summary>
		public string GetResponseHeader(long connectionId, string headerName)
		{
			string result = null;
			try
			{
				result = FServer.GetResponseHeader(connectionId, headerName);
			}
			catch (Exception ex)
			{
				// The exception goes to HandleException; if that returns, the result stays null.
				ResultUtils.HandleException(ex, "Failed to read the response data");
			}
			return result;
		}
		public bool SetResponseHeader(long connectionId, string headerName, string value)
		{
			return false;
		}
		public string GetRequestUsername(long connectionId)
		{
			return "";
		}
		public void SetResponseFile(long connectionId, string fileName, string contentType, string responseFilter)
		{
		}
		public void SetResponseString(long connectionId, string value, string contentType, string responseFilter)
		{
		}
		public void SetResponseBytes(long connectionId, byte[] value, string contentType, string responseFilter)
		{
		}
		public void SetResponseStream(long connectionId, Stream stream, bool closeStream, string contentType, string responseFilter)
		{
		}
		public void SetResponseStatus(long connectionId, int statusCode)
		{
		}
		/// <summary>
		/// Runs one request given as raw bytes for a connection id that has no client thread. The
		/// id is cast to int for the lookup.
		/// </summary>
		public byte[] ProcessGenericRequest(long connectionId, byte[] requestBytes)
		{
			// An error is raised when a live connection already uses this id.
			if (FServer.GetClientThreadByID((int)connectionId) != null)
			{
				Utils.RaiseError(1048577, "Connection with the specified ID already exists");
			}
			int length = requestBytes != null ? requestBytes.Length : 0;
			// A null or empty byte array raises "No input data".
			if (length == 0)
			{
				Utils.RaiseError(1048577, "No input data");
			}
			return FServer.ProcessGenericRequest(connectionId, requestBytes);
		}
		/// <summary>
		/// Stream form: the headers come as a string and the body and reply go through the given
		/// streams; it makes the same id check and requires non-empty headers.
		/// </summary>
		public void ProcessGenericRequest(long connectionId, string requestHeaders, Stream requestData, Stream responseData)
		{
			if (FServer.GetClientThreadByID((int)connectionId) != null)
			{
				Utils.RaiseError(1048577, "Connection with the specified ID already exists");
			}
			if (Utils.IsEmpty(requestHeaders))
			{
				Utils.RaiseError(1048577, "No request headers provided");
			}
			FServer.ProcessGenericRequest(connectionId, requestHeaders, requestData, responseData);
		}
		/// <summary>
		/// Called by the worker during FireReadObject to supply the chunk that HandleReadResource
		/// copies out.
		/// </summary>
		[ReflectedMethod("SetClientBuffer")]
		public void SetClientBuffer(long connectionId, byte[] value)
		{
			FE.SetBuffer(connectionId, "", value);
		}
		/// <summary>
		/// Gives FAu the current map for this connection; FMap may be null after SetMap(null).
		/// </summary>
		[ReflectedMethod("SetClientFileEntry")]
		public void SetClientFileEntry(long connectionId)
		{
			FAu.SetFileEntry(connectionId, FMap);
		}
		/// <summary>
		/// Returns the shared class info, which DoSetConfig also uses to parse integer values.
		/// </summary>
		public override CComponent.ComponentClassInfo GetClassInfo()
		{
			return WebDAVServerClassInfo.Instance;
		}
		/// <summary>
		/// Class info that names the component type and creates instances for the component
		/// framework.
		/// </summary>
		public class WebDAVServerClassInfo : CSSLServer.SSLServerClassInfo
		{
			internal static readonly WebDAVServerClassInfo Instance;
			public WebDAVServerClassInfo()
			{
			}
			/// <summary>
			/// The single shared instance is made once, when the class info type is first used.
			/// </summary>
			static WebDAVServerClassInfo()
			{
				Instance = new WebDAVServerClassInfo();
			}
			public override Type GetComponentType()
			{
				return typeof(CWebDAVServer);
			}
			/// <summary>
			/// Creates a new server with the given owner and data, which the constructor passes to
			/// the SSL base.
			/// </summary>
			public override object CreateInstance(object owner, object data)
			{
				return new CWebDAVServer(owner, data);
			}
			public override void Register()
			{
				base.Register();
			}
			public override void Unregister()
			{
				base.Unregister();
			}
		}
	}
}
