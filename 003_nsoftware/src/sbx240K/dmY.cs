/*
 * Connects a TElSimpleWebDAVServer to a host object held in ezv, which is captured in Ym when the
 * sender is a dHQ. gH creates the server, and createSBobjects subscribes handlers to its events.
 * Each handler calls the matching Fire method on ezv, passing ref arguments as arrays and writing
 * them back afterward. WebDAV operations mostly come as Before, main and After handlers. The After
 * handlers reset a per-thread UserStatusCode first and let a non-zero code set during the callback
 * win. Request and response helpers require an active server, and data chunks travel between host
 * and server through the buffers collection, keyed by connection id.
 */
namespace sbx240K {
	using System;

public class dmY : dfs {
	
	/// <summary>
	/// Set in gH. Every handler, setting accessor and request/response helper below goes through
	/// this reference, so it must be non-null before Initialize runs.
	/// </summary>
	protected SBWebDAVServer.TElSimpleWebDAVServer server;
	/// <summary>
	/// The user list this object owns; users either points at it or is null, and go copies it into
	/// the server before start.
	/// </summary>
	protected dHd mapping;
	/// <summary>
	/// What J returns; W switches it between mapping and null.
	/// </summary>
	protected dHd users;
	/// <summary>
	/// Copy taken in M(dfK); F(id) files it under a connection id in fileEntries.
	/// </summary>
	protected dfK fileEntry;
	/// <summary>
	/// Holds one byte chunk per connection id, always with an empty second key; HandleWriteResource
	/// and HandleReadResource pass data to and from the host through it.
	/// </summary>
	protected zB buffers;
	/// <summary>
	/// Filled only by F(id), keyed by connection id.
	/// </summary>
	protected dHz fileEntries;
	
	/// <summary>
	/// Resets the three shared collections, sets the line separator and subscribes the event
	/// handlers. The constructor and ve both call it. The collections must already exist, and
	/// server must be set, because createSBobjects subscribes to server's events.
	/// </summary>
	private void Initialize() {
		mapping.Clear();
		fileEntries.J();
		buffers.F();
		// Separator used to split the single string the host returns for list events, e.g.
		// "a\r\nb" becomes the two entries "a" and "b".
		etp = "\r\n";
		createSBobjects();
	}
	
	/// <summary>
	/// Creates the server, keeps the WebDAV-typed reference in server so handlers can use
	/// WebDAV-only members, and returns it under the base SSL server type.
	/// </summary>
	protected override SBSSLServer.TElSimpleSSLServer gH() {
		var result = new SBWebDAVServer.TElSimpleWebDAVServer();
		// The cast cannot fail here, since result was just constructed as that type.
		server = result as SBWebDAVServer.TElSimpleWebDAVServer;
		server.DeleteWithProperties = true;
		return result;
	}
	
	/// <summary>
	/// Only a dHQ sender replaces ezv; any other sender leaves the previous value. Every handler
	/// checks ezv for null, so until this runs with a dHQ the handlers leave all ref arguments
	/// untouched.
	/// </summary>
	protected override void Ym(object sender, object thread) {
		if (sender is dHQ) ezv = (dHQ)sender;
	}
	
	/// <summary>
	/// Each += adds one more subscription. Calling this again on the same server makes every
	/// handler run once per call made. Being virtual, a subclass can subscribe more handlers after
	/// calling base.
	/// </summary>
	protected virtual void createSBobjects() {
		server.OnQueryQuota += new SBWebDAVServer.TSBSimpleWebDAVQueryQuotaEvent(HandleQueryQuota);
		server.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
		server.OnBeforeRequest += new SBWebDAVServer.TSBSimpleWebDAVBeforeRequestEvent(HandleBeforeRequest);
		server.OnPreparedHeaders += new SBWebDAVServer.TSBSimpleWebDAVPreparedHeadersEvent(HandlePreparedHeaders);
		server.OnBeforeCustomRequest += new SBWebDAVServer.TSBWebDAVBeforeCustomRequestEvent(HandleBeforeCustomRequest);
		server.OnCustomRequest += new SBWebDAVServer.TSBWebDAVCustomRequestEvent(HandleCustomRequest);
		server.OnAfterCustomRequest += new SBWebDAVServer.TSBWebDAVAfterCustomRequestEvent(HandleAfterCustomRequest);
		server.OnBeforeLockResource += new SBWebDAVServer.TSBWebDAVBeforeLockResourceEvent(HandleBeforeLockResource);
		server.OnLockResource += new SBWebDAVServer.TSBWebDAVLockResourceEvent(HandleLockResource);
		server.OnAfterLockResource += new SBWebDAVServer.TSBWebDAVAfterLockResourceEvent(HandleAfterLockResource);
		server.OnBeforeRefreshLock += new SBWebDAVServer.TSBWebDAVBeforeRefreshLockEvent(HandleBeforeRefreshLock);
		server.OnRefreshLock += new SBWebDAVServer.TSBWebDAVRefreshLockEvent(HandleRefreshLock);
		server.OnAfterRefreshLock += new SBWebDAVServer.TSBWebDAVAfterRefreshLockEvent(HandleAfterRefreshLock);
		server.OnBeforeUnlockResource += new SBWebDAVServer.TSBWebDAVBeforeUnlockResourceEvent(HandleBeforeUnlockResource);
		server.OnUnlockResource += new SBWebDAVServer.TSBWebDAVUnlockResourceEvent(HandleUnlockResource);
		server.OnAfterUnlockResource += new SBWebDAVServer.TSBWebDAVAfterUnlockResourceEvent(HandleAfterUnlockResource);
		server.OnBeforeCreateCollection += new SBWebDAVServer.TSBWebDAVBeforeCreateCollectionEvent(HandleBeforeCreateCollection);
		server.OnCreateCollection += new SBWebDAVServer.TSBWebDAVCreateCollectionEvent(HandleCreateCollection);
		server.OnAfterCreateCollection += new SBWebDAVServer.TSBWebDAVAfterCreateCollectionEvent(HandleAfterCreateCollection);
		server.OnBeforeCreateCalendar += new SBWebDAVServer.TSBWebDAVBeforeCreateCalendarEvent(HandleBeforeCreateCalendar);
		server.OnCreateCalendar += new SBWebDAVServer.TSBWebDAVCreateCalendarEvent(HandleCreateCalendar);
		server.OnAfterCreateCalendar += new SBWebDAVServer.TSBWebDAVAfterCreateCalendarEvent(HandleAfterCreateCalendar);
		server.OnBeforeRenameResource += new SBWebDAVServer.TSBWebDAVBeforeRenameResourceEvent(HandleBeforeRenameResource);
		server.OnRenameResource += new SBWebDAVServer.TSBWebDAVRenameResourceEvent(HandleRenameResource);
		server.OnAfterRenameResource += new SBWebDAVServer.TSBWebDAVAfterRenameResourceEvent(HandleAfterRenameResource);
		server.OnBeforeCopyResource += new SBWebDAVServer.TSBWebDAVBeforeCopyResourceEvent(HandleBeforeCopyResource);
		server.OnCopyResource += new SBWebDAVServer.TSBWebDAVCopyResourceEvent(HandleCopyResource);
		server.OnAfterCopyResource += new SBWebDAVServer.TSBWebDAVAfterCopyResourceEvent(HandleAfterCopyResource);
		server.OnBeforeRemoveResource += new SBWebDAVServer.TSBWebDAVBeforeRemoveResourceEvent(HandleBeforeRemoveResource);
		server.OnRemoveResource += new SBWebDAVServer.TSBWebDAVRemoveResourceEvent(HandleRemoveResource);
		server.OnAfterRemoveResource += new SBWebDAVServer.TSBWebDAVAfterRemoveResourceEvent(HandleAfterRemoveResource);
		server.OnBeforeDownloadResource += new SBWebDAVServer.TSBWebDAVBeforeDownloadResourceEvent(HandleBeforeDownloadResource);
		server.OnDownloadResource += new SBWebDAVServer.TSBWebDAVDownloadResourceEvent(HandleDownloadResource);
		server.OnReadResource += new SBWebDAVServer.TSBWebDAVReadResourceEvent(HandleReadResource);
		server.OnDownloadResourceCompleted += new SBWebDAVServer.TSBWebDAVDownloadResourceCompletedEvent(HandleDownloadResourceCompleted);
		server.OnBeforeUploadResource += new SBWebDAVServer.TSBWebDAVBeforeUploadResourceEvent(HandleBeforeUploadResource);
		server.OnUploadResource += new SBWebDAVServer.TSBWebDAVUploadResourceEvent(HandleUploadResource);
		server.OnWriteResource += new SBWebDAVServer.TSBWebDAVWriteResourceEvent(HandleWriteResource);
		server.OnUploadResourceCompleted += new SBWebDAVServer.TSBWebDAVUploadResourceCompletedEvent(HandleUploadResourceCompleted);
		server.OnListSubresources += new SBWebDAVServer.TSBWebDAVListSubresourcesEvent(HandleListSubresources);
		server.OnListProperties += new SBWebDAVServer.TSBWebDAVListPropertiesEvent(HandleListProperties);
		server.OnBeforeWriteProperties += new SBWebDAVServer.TSBWebDAVBeforeWritePropertiesEvent(HandleBeforeWriteProperties);
		server.OnWriteProperty += new SBWebDAVServer.TSBWebDAVWritePropertyEvent(HandleWriteProperty);
		server.OnAfterWriteProperties += new SBWebDAVServer.TSBWebDAVAfterWritePropertiesEvent(HandleAfterWriteProperties);
		server.OnBeforeReadProperties += new SBWebDAVServer.TSBWebDAVBeforeReadPropertiesEvent(HandleBeforeReadProperties);
		server.OnReadProperty += new SBWebDAVServer.TSBWebDAVReadPropertyEvent(HandleReadProperty);
		server.OnAfterReadProperties += new SBWebDAVServer.TSBWebDAVAfterReadPropertiesEvent(HandleAfterReadProperties);
		server.OnRemoveProperty += new SBWebDAVServer.TSBWebDAVRemovePropertyEvent(HandleRemoveProperty);
	}
	
	/// <summary>
	/// Returns 0 for any thread that is not a TElSimpleWebDAVServerThread, the same value the After
	/// handlers treat as "no code set".
	/// </summary>
	protected int GetUserStatusCode(object thread) {
		if (thread is SBWebDAVServer.TElSimpleWebDAVServerThread) return (thread as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode;
		else return 0;
	}
	
	/// <summary>
	/// Silently does nothing for other thread types.
	/// </summary>
	protected void SetUserStatusCode(object thread, int value) {
		if (thread is SBWebDAVServer.TElSimpleWebDAVServerThread) (thread as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode = value;
	}
	
	/// <summary>
	/// Linear scan over the server's current threads; the first thread whose ConnectionId equals id
	/// gets the code, and no match means no change. It assumes every thread is a
	/// TElSimpleWebDAVServerThread, since item is dereferenced without a null check.
	/// </summary>
	protected void SetUserStatusCodeById(long id, int value) {
		int count = server.ThreadCount;
		for (int i = 0; i < count; i++) {
			var item = server[i] as SBWebDAVServer.TElSimpleWebDAVServerThread;
			if (item.ConnectionId == id) {
				item.UserStatusCode = value;
				break;
			}
		}
	}
	
	/// <summary>
	/// Unlike the other handlers, the array is built and accept is reassigned even when ezv is
	/// null. Whatever the host leaves in the array decides whether the credentials are accepted.
	/// </summary>
	protected virtual void HandleAuthAttempt(object thread, long id, string username, string realm, string nonce,
	                                    string URI, string response, ref bool accept) {
		bool[] __accept = Qe.vq(accept);
		if (ezv != null) (ezv as dHQ).FireAuthAttempt(id, username, realm, nonce, URI, response, __accept);
		accept = Qe.vj(__accept);
	}
	
	/// <summary>
	/// Both totals go to the host as arrays so it can overwrite them; without a host they keep the
	/// values the server passed in.
	/// </summary>
	protected virtual void HandleQueryQuota(object thread, long id, string requestedPath, ref long totalBytes, ref long freeBytes) {
		if (ezv != null) {
			long[] __totalBytes = Qe.vM(totalBytes);
			long[] __freeBytes = Qe.vM(freeBytes);
			(ezv as dHQ).FireQueryQuota(id, requestedPath, __totalBytes, __freeBytes);
			totalBytes = Qe.vi(__totalBytes);
			freeBytes = Qe.vi(__freeBytes);
		}
	}
	
	/// <summary>
	/// Turns the request method into text for the host. Custom methods use reqParams.CustomMethod,
	/// and any unmatched value passes null. If the host leaves the flag false, the reply becomes
	/// 405 "Method Not Allowed". Without a host, all three ref values stay unchanged.
	/// </summary>
	protected void HandleBeforeRequest(object thread, long id, SBHTTPSServer.TElHTTPServerRequestParams reqParams,
	                             ref bool acceptRequest, ref int statusCode, ref string statusDescription) {
		string method = null;
		if (ezv != null) {
			bool[] __acceptRequest = Qe.vq(acceptRequest);
			switch (reqParams.Method) {
				case SBHTTPSServer.hsmGET:
					method = "GET";
					break;
				case SBHTTPSServer.hsmPOST:
					method = "POST";
					break;
				case SBHTTPSServer.hsmHEAD:
					method = "HEAD";
					break;
				case SBHTTPSServer.hsmOPTIONS:
					method = "OPTIONS";
					break;
				case SBHTTPSServer.hsmDELETE:
					method = "DELETE";
					break;
				case SBHTTPSServer.hsmTRACE:
					method = "TRACE";
					break;
				case SBHTTPSServer.hsmPUT:
					method = "PUT";
					break;
				case SBHTTPSServer.hsmCONNECT:
					method = "CONNECT";
					break;
				case SBHTTPSServer.hsmCustom:
					method = reqParams.CustomMethod;
					break;
				default:
					break;
			}
			(ezv as dHQ).FireBeforeRequest(id, method, reqParams.URL, __acceptRequest);
			acceptRequest = Qe.vj(__acceptRequest);
			// The status is only overridden on rejection; an accepted request keeps whatever
			// statusCode the server supplied.
			if (!acceptRequest) {
				statusCode = 405;
				statusDescription = "Method Not Allowed";
			}
		}
	}
	
	/// <summary>
	/// Only the connection id reaches the host; the headers list is not passed on.
	/// </summary>
	protected virtual void HandlePreparedHeaders(object thread, long id, SBStringList.TElStringList headers) {
		if (ezv != null) (ezv as dHQ).FireHeadersPrepared(id);
	}
	
	/// <summary>
	/// Before handlers pass the status to the host and back unconverted. The main handlers wrap it
	/// in zs.ds and zs.dG, and the After handlers use zs.dr and zs.d.
	/// </summary>
	protected void HandleBeforeCustomRequest(object sender, string method, string URL, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeCustomRequest(A(sender), method, URL, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// Main-step pattern repeated by the create, rename, copy, remove, download, upload and
	/// property handlers: status converted with zs.ds before the host call and zs.dG after it.
	/// </summary>
	protected void HandleCustomRequest(object sender, string method, string URL, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireCustomRequest(A(sender), method, URL, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// After pattern: the thread's code is zeroed first so a value left from an earlier request
	/// cannot leak in. If the host stores a code on this thread during the callback, e.g. 403 via
	/// the HTTPStatusCode property or b(id, 403), the final status is 403. Otherwise it comes from
	/// zs.d applied to the array value and the original status.
	/// </summary>
	protected void HandleAfterCustomRequest(object sender, string method, string URL, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterCustomRequest(A(sender), method, URL, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeLockResource(object sender, string route, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeLockObject(A(sender), route, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// The host sees scope only as a bool, true for ldmShared, and depth converted by dfQ.E.
	/// principal round-trips so the host can supply the lock owner.
	/// </summary>
	protected void HandleLockResource(object sender, string route, string requestedPath, SBWebDAVCommon.TSBWebDAVLockScope scope,
	                              SBWebDAVCommon.TSBWebDAVDepth depth, long timeout, ref string principal) {
		if (ezv != null) {
			string[] __principal = Qe.vN(principal);
			(ezv as dHQ).FireLockObject(A(sender), route, requestedPath,
			                                    scope == SBWebDAVCommon.ldmShared,
			                                    dfQ.E(depth), timeout, __principal);
			principal = Qe.va(__principal);
		}
	}
	
	protected void HandleAfterLockResource(object sender, string route, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterLockObject(A(sender), route, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeRefreshLock(object sender, string route, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeRefreshLock(A(sender), route, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// accept round-trips through an array; without a host it keeps the server's value.
	/// </summary>
	protected void HandleRefreshLock(object sender, string route, string requestedPath, long timeout, ref bool accept) {
		if (ezv != null) {
			bool[] __accept = Qe.vq(accept);
			(ezv as dHQ).FireRefreshLock(A(sender), route, requestedPath, timeout, __accept);
			accept = Qe.vj(__accept);
		}
	}
	
	protected void HandleAfterRefreshLock(object sender, string route, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterRefreshLock(A(sender), route, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeUnlockResource(object sender, string route, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeUnlockObject(A(sender), route, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// principal is passed in only; just accept comes back from the host.
	/// </summary>
	protected void HandleUnlockResource(object sender, string route, string principal, ref bool accept) {
		if (ezv != null) {
			bool[] __accept = Qe.vq(accept);
			(ezv as dHQ).FireUnlockObject(A(sender), route, principal, __accept);
			accept = Qe.vj(__accept);
		}
	}
	
	protected void HandleAfterUnlockResource(object sender, string route, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterUnlockObject(A(sender), route, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeCreateCollection(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeCreateCollection(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	protected void HandleCreateCollection(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireCreateCollection(A(sender), requestedPath, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleAfterCreateCollection(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterCreateCollection(A(sender), requestedPath, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeCreateCalendar(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeCreateCalendar(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	protected void HandleCreateCalendar(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireCreateCalendar(A(sender), requestedPath, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleAfterCreateCalendar(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterCreateCalendar(A(sender), requestedPath, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeRenameResource(object sender, string requestedPath, string newPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeRenameObject(A(sender), requestedPath, newPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	protected void HandleRenameResource(object sender, string requestedPath, string newPath, bool replace, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireRenameObject(A(sender), requestedPath, newPath, replace, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleAfterRenameResource(object sender, string requestedPath, string newPath, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterRenameObject(A(sender), requestedPath, newPath, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeCopyResource(object sender, string requestedPath, string destination, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeCopyObject(A(sender), requestedPath, destination, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	protected void HandleCopyResource(object sender, string requestedPath, string destination,
	                              bool overwrite, SBWebDAVCommon.TSBWebDAVDepth depth, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireCopyObject(A(sender), requestedPath, destination, overwrite, dfQ.E(depth), __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleAfterCopyResource(object sender, string requestedPath, string destination, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterCopyObject(A(sender), requestedPath, destination, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeRemoveResource(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeRemoveObject(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	protected void HandleRemoveResource(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireRemoveObject(A(sender), requestedPath, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleAfterRemoveResource(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterRemoveObject(A(sender), requestedPath, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	/// <summary>
	/// requestedPath is a ref parameter, but only its value goes to the host, so the host cannot
	/// change the path here; the same holds in HandleBeforeUploadResource.
	/// </summary>
	protected void HandleBeforeDownloadResource(object sender, ref string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeDownloadObject(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// size is passed to the host unchanged alongside the path.
	/// </summary>
	protected void HandleDownloadResource(object sender, string requestedPath, long size, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireDownloadObject(A(sender), requestedPath, size, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// readBytes is set to 0 first so the out parameter is assigned even when there is no host.
	/// With a host, the amount copied is capped by the server's buffer. For example, a 10000-byte
	/// host chunk into a 4096-byte buffer gives readBytes 4096, and the remaining 5904 bytes are
	/// not carried over by this method.
	/// </summary>
	protected void HandleReadResource(object sender, ref byte[] buffer, int fileOffset, out int readBytes, ref int statusCode) {
		readBytes = 0;
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			try {
				(ezv as dHQ).FireReadObject(A(sender), fileOffset, __statusCode);
				// The host supplies the chunk during FireReadObject by calling SetClientBuffer for
				// this connection. Whatever it stored is copied into the server's buffer up to its
				// size, so readBytes is the copied length; if nothing was stored, it is 0.
				byte[] tmp = buffers.Yf(A(sender), "");
				// A null stored chunk yields 0 bytes read.
				readBytes = (tmp == null) ? 0 :  Math.Min(tmp.Length, buffer.Length);
				SBBufferUtils.__Global.SBMove(tmp, 0, buffer, 0, readBytes);
				statusCode = zs.dG(Qe.vt(__statusCode));
			} finally {
				buffers.Yr(A(sender), "");
			}
		}
	}
	
	/// <summary>
	/// Same main-step conversion; fires once the download finishes.
	/// </summary>
	protected void HandleDownloadResourceCompleted(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireDownloadObjectCompleted(A(sender), requestedPath, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleBeforeUploadResource(object sender, ref string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeUploadObject(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// The host receives only whether creationHint equals 2, as a bool, not the hint value itself.
	/// </summary>
	protected void HandleUploadResource(object sender, string requestedPath, long size, uint creationHint, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireUploadObject(A(sender), requestedPath, size,
			                                                (creationHint == 2), __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// Stores the incoming chunk under this connection before firing, so the host can fetch it with
	/// Q(id) inside FireWriteObject. A null buffer is stored with length 0.
	/// </summary>
	protected void HandleWriteResource(object sender, byte[] buffer, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			int bytes = (buffer == null)  ?  0  :  buffer.Length;
			buffers.n(A(sender), "", buffer, 0, bytes);
			// The finally block handles the stored chunk even if the host throws; in that case
			// statusCode is not updated, because the assignment comes after.
			try {
				(ezv as dHQ).FireWriteObject(A(sender), __statusCode);
			} finally {
				buffers.Yr(A(sender), "");
			}
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	protected void HandleUploadResourceCompleted(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireUploadObjectCompleted(A(sender), requestedPath, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// Property reads are reported to the host as a browse.
	/// </summary>
	protected void HandleBeforeReadProperties(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeBrowse(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// The host returns all entries as one string. They are split on etp and added only when the
	/// raw result equals 1. For example, "a.txt\r\nsub" with result 1 adds "a.txt" and "sub"; any
	/// other result adds nothing, but the converted status is still returned.
	/// </summary>
	protected void HandleListSubresources(object sender, string requestedPath, bool recursive, SBStringList.TElStringList list, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			string[] items = Qe.vN("");
			(ezv as dHQ).FireListSubObjects(A(sender), requestedPath, recursive, items, __statusCode);
			// result is taken before zs.dG, so the comparison with 1 uses the host's own value.
			int result = Qe.vt(__statusCode);
			if (result == 1) {
				string resultString = Qe.va(items);
				string[] splitItems = Qe.s(resultString, etp, true);
				int splitItemCount = (splitItems == null) ? 0 : splitItems.Length;
				for (int i = 0; i < splitItemCount; i++) {
					list.Add(splitItems[i]);
				}
			}
			statusCode = zs.dG(result);
		}
	}
	
	/// <summary>
	/// There is no status here, so the host's string is split and added on every call that has a
	/// host.
	/// </summary>
	protected void HandleListProperties(object sender, string requestedPath, SBStringList.TElStringList list) {
		if (ezv != null) {
			string[] items = Qe.vN("");
			(ezv as dHQ).FireListAttributes(A(sender), requestedPath, items);
			string[] splitItems = Qe.s(Qe.va(items), etp, true);
			int splitItemCount = (splitItems == null)  ?  0  :  splitItems.Length;
			for (int i = 0; i < splitItemCount; i++) {
				list.Add(splitItems[i]);
			}
		}
	}
	
	/// <summary>
	/// The array starts from "" rather than the incoming value, so with a host attributeValue is
	/// always replaced by what the host set, or by the starting value if it set nothing.
	/// </summary>
	protected void HandleReadProperty(object sender, string requestedPath, string principal, string attributeName, ref string attributeValue, ref int statusCode) {
		if (ezv != null) {
			string[] __attributeValue = Qe.vN("");
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireReadAttribute(A(sender), requestedPath, principal, attributeName, __attributeValue, __statusCode);
			attributeValue = Qe.va(__attributeValue);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// After pattern; a code stored on the thread during FireAfterBrowse overrides the converted
	/// one.
	/// </summary>
	protected void HandleAfterReadProperties(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterBrowse(A(sender), requestedPath, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	protected void HandleBeforeWriteProperties(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(statusCode);
			(ezv as dHQ).FireBeforeSetAttributes(A(sender), requestedPath, __statusCode);
			statusCode = Qe.vt(__statusCode);
		}
	}
	
	/// <summary>
	/// All property details go to the host one way; only the status comes back.
	/// </summary>
	protected void HandleWriteProperty(object sender, string requestedPath, string principal, string attributeName, string attributeValue, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireSetAttribute(A(sender), requestedPath, principal, attributeName, attributeValue, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// Property removal is reported to the host through FireClearAttribute; same status conversion.
	/// </summary>
	protected void HandleRemoveProperty(object sender, string requestedPath, string principal, string attributeName, ref int statusCode) {
		if (ezv != null) {
			int[] __statusCode = Qe.vX(zs.ds(statusCode));
			(ezv as dHQ).FireClearAttribute(A(sender), requestedPath, principal, attributeName, __statusCode);
			statusCode = zs.dG(Qe.vt(__statusCode));
		}
	}
	
	/// <summary>
	/// After pattern for property writes.
	/// </summary>
	protected void HandleAfterWriteProperties(object sender, string requestedPath, ref int statusCode) {
		if (ezv != null) {
			SetUserStatusCode(sender, 0);
			int[] __statusCode = Qe.vX(zs.dr(statusCode));
			(ezv as dHQ).FireAfterSetAttributes(A(sender), requestedPath, __statusCode);
			int tmp = GetUserStatusCode(sender);
			if (tmp != 0) statusCode = tmp;
			else statusCode = zs.d(Qe.vt(__statusCode), statusCode);
		}
	}
	
	public dHd J() {
		return users;
	}
	
	/// <summary>
	/// Assigning the current reference does nothing. Otherwise the first branch hands value to
	/// mapping.Ya and points users at mapping, so users never becomes value itself. The other
	/// branch empties mapping and sets users to null.
	/// </summary>
	public void W(dHd value) {
		if (value == users) return;
		if (zs.dB(value)) {
			mapping.Ya((QC)value);
			users = mapping;
		} else {
			mapping.Clear();
			users = null;
		}
	}
	
	public string s() {
		return server.DocumentRoot;
	}
	
	public void c(string value) {
		server.DocumentRoot = value;
	}
	
	public string M() {
		return server.MetadataRoot;
	}
	
	public void h(string value) {
		server.MetadataRoot = value;
	}
	
	public string h() {
		return server.AuthRealm;
	}
	
	public void G(string value) {
		server.AuthRealm = value;
	}
	
	/// <summary>
	/// Bit mask: 1 for Basic, 2 for Digest, so both enabled gives 3.
	/// </summary>
	public int y() {
		int result = 0;
		if (server.AuthBasic) result |= 1;
		if (server.AuthDigest) result |= 2;
		return result;
	}
	
	/// <summary>
	/// Reads the same bits as y, e.g. 2 enables only Digest and 0 disables both; higher bits are
	/// ignored.
	/// </summary>
	public void u(int value) {
		server.AuthBasic = ((value & 1) == 1);
		server.AuthDigest = ((value & 2) == 2);
	}
	
	/// <summary>
	/// Reports in seconds, while the server stores milliseconds; integer division truncates, e.g.
	/// 2500 ms reads as 2.
	/// </summary>
	public int k() {
		return server.MetadataFlushTimeout / 1000;
	}
	
	/// <summary>
	/// Seconds to milliseconds, e.g. 5 becomes 5000.
	/// </summary>
	public void b(int value) {
		server.MetadataFlushTimeout = value * 1000;
	}
	
	public dfK A() {
		return fileEntry;
	}
	
	/// <summary>
	/// The old entry goes to Qe.G by ref and the result is stored back. When zs.dB(value) holds,
	/// fileEntry is a new dfK filled by YB, never value itself.
	/// </summary>
	public void M(dfK value) {
		object __value = fileEntry;
		Qe.G(ref __value);
		fileEntry = (dfK)__value;
		if (zs.dB(value)) {
			fileEntry = new dfK();
			fileEntry.YB(value);
		}
	}
	
	protected override string Yi(string propName) {
		return base.Yi(propName);
	}
	
	/// <summary>
	/// Handles properties named as two parts from Qe.Z, the second being a connection id. A name
	/// that does not split into exactly two parts is dropped, and base.q is not called for it. Only
	/// "HTTPStatusCode" is handled here; other two-part names go to base.q.
	/// </summary>
	protected override void q(string propName, string value) {
		string[] items = Qe.Z(propName);
		int itemsLength = (items == null)  ?  0  :  items.Length;
		if (itemsLength != 2) return;
		
		string tmp = items[1];
		int tmpLength = (tmp == null)  ?  0  :  tmp.Length;
		long connectionId;
		string propName1;
		if (tmpLength > 0) {
			propName1 = items[0];
			// A non-numeric id becomes -1, e.g. "17" gives 17 but "abc" gives -1, which matches no
			// thread unless one has ConnectionId -1.
			connectionId = SBStrUtils.__Global.StrToInt64Def(items[1], -1);
		} else {
			propName1 = items[0];
			connectionId = -1;
		}
		// The value is parsed with default 0. Since 0 means "not set" to the After handlers, an
		// unparsable value leaves the server's own status in effect.
		if (Qe.d(propName1, "HTTPStatusCode")) SetUserStatusCodeById(connectionId, vl().d(value, 0));
		else base.q(propName, value);
	}
	
	/// <summary>
	/// Calls Initialize after base.ve, emptying the collections and subscribing the handlers again.
	/// </summary>
	protected override void ve() {
		base.ve();
		Initialize();
	}
	
	/// <summary>
	/// Collections are created before Initialize because it calls Clear on them; users starts out
	/// as mapping.
	/// </summary>
	public dmY(object aOwner, object aDestroyMetaOwner) : base(aOwner, aDestroyMetaOwner) {
		mapping = new dHd();
		users = mapping;
		fileEntries = new dHz();
		buffers = new zB();
		Initialize();
	}
	
	/// <summary>
	/// Each owned collection is passed by ref through Qe.G and written back before base.vo runs
	/// last.
	/// </summary>
	public override void vo() {
		object t = mapping;
		Qe.G(ref t);
		mapping = (dHd)t;
		t = buffers;
		Qe.G(ref t);
		buffers = (zB)t;
		t = fileEntries;
		Qe.G(ref t);
		fileEntries = (dHz)t;
		base.vo();
	}
	
	/// <summary>
	/// Rebuilds the server's user list from mapping, not users. After W(null) mapping is empty, so
	/// the server starts with no users. J is called before base.go, so the user list is in place by
	/// then.
	/// </summary>
	public override void go() {
		server.Users.UniqueUsernames = mapping.y();
		server.Users.Clear();
		int usersCount = mapping.get_Count();
		for (int i = 0; i < usersCount; i++) {
			server.Users.AddUniversalUser(mapping.c(i).C);
		}
		J(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", ezt);
		base.go();
	}
	
	/// <summary>
	/// The metadata flush is called before base.gn, while the server object is still in use.
	/// </summary>
	public override void gn() {
		J(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", ezt);
		server.FlushMetadata();
		base.gn();
	}
	
	/// <summary>
	/// Returns this connection's stored chunk. It is meaningful inside FireWriteObject, after
	/// HandleWriteResource stored the upload data and before it is handled in its finally block.
	/// </summary>
	[aJ("GetClientBuffer")]
	public byte[] Q(long id) {
		return buffers.Yf(id, "");
	}
	
	/// <summary>
	/// All request and response helpers first call Qe.y when the server is inactive and send any
	/// exception from the server call to zs.u with their message. requestedPath is not used by this
	/// method or by c(id, path) and h(id, path).
	/// </summary>
	public void Yq(long id, string requestedPath, System.IO.Stream stream) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		try {
			var reqStream = server.GetRequestStream(id);
			// Copies from the server's request stream for id into the caller's stream.
			zs.d(reqStream, Qe.G(), stream, Qe.G());
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the request data");
		}
	}

	public byte[] c(long id, string requestedPath) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		// result stays null if the server call throws and zs.u returns.
		byte[] result = default;
		try {
			result = server.GetRequestBytes(id);
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the request data");
		}
		return result;
	}
	
	public string h(long id, string requestedPath) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		string result = default;
		try {
			result = server.GetRequestString(id);
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the request data");
		}
		return result;
	}
	
	public string G(long id, string headerName) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		string result = default;
		try {
			result = server.GetRequestHeader(id, headerName);
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the request data");
		}
		return result;
	}
	
	public string T(long id) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		string result = default;
		try {
			result = server.GetRequestUsername(id);
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the request data");
		}
		return result;
	}

	public string u(long id, string headerName) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		string result = default;
		try {
			result = server.GetResponseHeader(id, headerName);
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the response data");
		}
		return result;
	}
	
	/// <summary>
	/// Returns the server's result from SetResponseHeader; false if the call throws and zs.u
	/// returns.
	/// </summary>
	public bool Yw(long id, string headerName, string value) {
		bool result = false;
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		try {
			result = server.SetResponseHeader(id, headerName, value);
		} catch (System.Exception e) {
			zs.u(e, "Failed to read the response data");
		}
		return result;
	}
	
	public void a(long id, string fileName, string responseType, string value) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		try {
			server.SetResponseString(id, fileName, responseType, value);
		} catch (System.Exception e) {
			zs.u(e, "Failed to write the response data");
		}
	}
	
	public void G(long id, string fileName, string responseType, string path) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		try {
			server.SetResponseFile(id, fileName, responseType, path);
		} catch (System.Exception e) {
			zs.u(e, "Failed to write the response data");
		}
	}
	
	public void b(long id, byte[] value, string fileName, string responseType) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		try {
			server.SetResponseBytes(id, value, fileName, responseType);
		} catch (System.Exception e) {
			zs.u(e, "Failed to write the response data");
		}
	}
	
	public void i(long id, System.IO.Stream stream, bool deleteStream, string fileName, string responseType) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		try {
			server.SetResponseStream(id, stream, deleteStream, fileName, responseType);
		} catch (System.Exception e) {
			zs.u(e, "Failed to write the response data");
		}
	}

	/// <summary>
	/// Stores a code for the connection; the next After handler on that thread uses it instead of
	/// the converted status.
	/// </summary>
	public void b(long id, int value) {
		if (!server.Active) { Qe.y(1048579, "The server is not active"); }
		SetUserStatusCodeById(id, value);
	}

	/// <summary>
	/// Processes a request that arrives without a socket. The id must not belong to a live thread,
	/// and the input must be non-empty; a null array counts as empty.
	/// </summary>
	public byte[] M(long id, byte[] value) { // ProcessGenericRequest(long, byte[])
		if (server.GetClientThreadByID((int)id) != null) {
			Qe.y(1048577, "Connection with the specified ID already exists");
		}
		if (((value == null)  ?  0  :  value.Length) == 0) {
			Qe.y(1048577, "No input data");
		}
		return server.ProcessGenericRequest(id, value);
	}
	/// <summary>
	/// Stream form of the same entry point; the id must be free and the headers must pass the Qe.W
	/// check.
	/// </summary>
	public void R(long id, string headers, System.IO.Stream stream, System.IO.Stream resultStream) {
		if (server.GetClientThreadByID((int)id) != null) {
			Qe.y(1048577, "Connection with the specified ID already exists");
		}
		if (Qe.W(headers)) {
			Qe.y(1048577, "No request headers provided");
		}
		server.ProcessGenericRequest(id, headers, stream, resultStream);
	}
	/// <summary>
	/// Shares the connection slot used by HandleWriteResource, so a value stored here is also what
	/// Q(id) returns until it is handled.
	/// </summary>
	[aJ("SetClientBuffer")]
	public void Q(long id, byte[] aValue) {
		buffers.d(id, "", aValue);
	}
	/// <summary>
	/// Files whatever fileEntry currently holds, as set by M(dfK), under this connection id.
	/// </summary>
	[aJ("SetClientFileEntry")]
	public void F(long id) {
		fileEntries.G(id, fileEntry);
	}
	
	/// <summary>
	/// q uses this shared instance to parse the HTTPStatusCode value.
	/// </summary>
	public override QH.Xe vl() {
		return iv.D;
	}
	
	/// <summary>
	/// Describes dmY to its owner: vf reports the type and w builds a new dmY with the given owner
	/// arguments.
	/// </summary>
	public class iv : dfs.Xq {
	
		/// <summary>
		/// Assigned in the static constructor, which runs before any access to D, so vl never
		/// returns null.
		/// </summary>
		internal static readonly sbx240K.dmY.iv D;
		
		public iv() {
		}

		public override Type vf() {
			return typeof(sbx240K.dmY);
		}
		
		static iv() {
			D = new sbx240K.dmY.iv();
		}

		public override object w(object aOwner, object aDestroyMetaOwner) {
			return new sbx240K.dmY(aOwner, aDestroyMetaOwner);
		}

		public override void vr() {
			base.vr();
		}
		
		public override void vq() {
			base.vq();
		}
	}
	
}
}
