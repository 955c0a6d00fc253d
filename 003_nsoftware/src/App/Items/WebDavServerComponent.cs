/*
 * Connects a WebDAV server object to a host event sink. CreateServer builds the server, and
 * ResetState wires its events to the handlers here. Each handler wraps the server's ref values,
 * fires the matching IWebDavEvents call when a sink is set, and copies the host's answers back.
 * Read and write data moves through BufferStore, keyed by connection id, which the host fills or
 * drains with SetClientBuffer and GetClientBuffer while the event runs. Status codes the host sets
 * through the HTTPStatusCode config setting are stored on the connection's server thread and
 * override the merged status in the After handlers.
 */
using System;

namespace App.Items {
	public class WebDavServerComponent : ComponentBase4 {
		/// <summary>
		/// Typed reference to the server built in CreateServer. Every handler subscription, setting
		/// and thread lookup here goes through it, so it must be set before AttachEventHandlers or
		/// any getter or setter runs.
		/// </summary>
		protected internal SBWebDAVServer.TElSimpleWebDAVServer FDAVServer;
		/// <summary>
		/// Component-owned user list. SetCurrentUsers copies incoming lists into it, and
		/// StartServer loads the server's users from it.
		/// </summary>
		protected internal UserList UserStore;
		/// <summary>
		/// Holds either UserStore or null, and Users returns it. After Users is set to null the
		/// getter yields null while UserStore itself is only cleared.
		/// </summary>
		protected internal UserList CurrentUsers;
		/// <summary>
		/// Component-owned copy made by SetFileEntry. SetClientFileEntry records it for one
		/// connection in FileEntryStore.
		/// </summary>
		protected internal ListEntryInfo FileEntry;
		/// <summary>
		/// Per-connection byte buffers, all stored under the empty name in this class. The read and
		/// write handlers fill or drain them around the host events.
		/// </summary>
		protected internal BufferStorage BufferStore;
		protected internal FileEntryStorage FileEntryStore;
		/// <summary>
		/// The server object that already has the handlers attached. ResetState compares it with
		/// FDAVServer so the same object is not subscribed twice.
		/// </summary>
		private object FHandlersServer;
		
		
		/// <summary>
		/// This clears the stored users, file entries and connection buffers, restores the CRLF
		/// separator used to split host lists, and subscribes the event handlers once per server object.
		/// </summary>
		internal void ResetState() {
			// The stores are cleared before the handler check, so every reset drops per-connection
			// data even when the handlers stay attached.
			UserStore.Clear();
			FileEntryStore.ClearEntries();
			BufferStore.ClearBuffers();
			LineSeparator = "\r\n";
			// The handlers are added with +=, so they are attached only when the server object
			// has not had them attached yet.
			if (FHandlersServer != FDAVServer) {
					AttachEventHandlers();
					FHandlersServer = FDAVServer;
				}
		}
		/// <summary>
		/// The new server is returned as the base SSL server type and also kept, cast, in
		/// FDAVServer. Handlers are not attached here; ResetState attaches them once FDAVServer
		/// differs from FHandlersServer.
		/// </summary>
		protected internal override SBSSLServer.TElSimpleSSLServer CreateServer() {
			SBSSLServer.TElSimpleSSLServer Result = new SBWebDAVServer.TElSimpleWebDAVServer();
			FDAVServer = Result as SBWebDAVServer.TElSimpleWebDAVServer;
			FDAVServer.DeleteWithProperties = true;
			
			return Result;
		}
		/// <summary>
		/// The sink is stored only when Events implements IWebDavEvents; otherwise FEventSink keeps
		/// its previous value. Every handler below does nothing to the host while FEventSink is
		/// null.
		/// </summary>
		protected internal override void SetEventSink(object Events, object Source) {
			
			if (Events is IWebDavEvents) {
					FEventSink = Events as EventSink;
				}
		}
		
		// Assigning events procedure
		protected internal virtual void AttachEventHandlers() {
			// Each subscription uses +=, so running this twice on one server would call every
			// handler twice per event; ResetState prevents that through FHandlersServer. An
			// override that skips this base version leaves all events listed here unhandled.
			FDAVServer.OnQueryQuota += QueryQuotaHandler;
			FDAVServer.OnAuthAttempt += AuthAttemptHandler;
			
			FDAVServer.OnBeforeRequest += tsbsimpleWebDavBeforeRequestEventCallback;
			FDAVServer.OnPreparedHeaders += tsbsimpleWebDavPreparedHeadersEventCallback;
			FDAVServer.OnBeforeCustomRequest += BeforeCustomRequestHandler;
			FDAVServer.OnCustomRequest += CustomRequestHandler;
			FDAVServer.OnAfterCustomRequest += AfterCustomRequestHandler;
			FDAVServer.OnBeforeLockResource += BeforeLockResourceHandler;
			FDAVServer.OnLockResource += tsbWebDAVLockResourceEventCallback;
			FDAVServer.OnAfterLockResource += AfterLockResourceHandler;
			FDAVServer.OnBeforeRefreshLock += BeforeRefreshLockHandler;
			FDAVServer.OnRefreshLock += RefreshLockHandler;
			FDAVServer.OnAfterRefreshLock += AfterRefreshLockHandler;
			FDAVServer.OnBeforeUnlockResource += BeforeUnlockResourceHandler;
			FDAVServer.OnUnlockResource += UnlockResourceHandler;
			FDAVServer.OnAfterUnlockResource += AfterUnlockResourceHandler;
			FDAVServer.OnBeforeCreateCollection += BeforeCreateCollectionHandler;
			FDAVServer.OnCreateCollection += CreateCollectionHandler;
			FDAVServer.OnAfterCreateCollection += AfterCreateCollectionHandler;
			FDAVServer.OnBeforeCreateCalendar += BeforeCreateCalendarHandler;
			FDAVServer.OnCreateCalendar += CreateCalendarHandler;
			FDAVServer.OnAfterCreateCalendar += AfterCreateCalendarHandler;
			FDAVServer.OnBeforeRenameResource += BeforeRenameResourceHandler;
			FDAVServer.OnRenameResource += RenameResourceHandler;
			FDAVServer.OnAfterRenameResource += AfterRenameResourceHandler;
			FDAVServer.OnBeforeCopyResource += BeforeCopyResourceHandler;
			FDAVServer.OnCopyResource += tsbWebDAVCopyResourceEventCallback;
			FDAVServer.OnAfterCopyResource += AfterCopyResourceHandler;
			FDAVServer.OnBeforeRemoveResource += BeforeRemoveResourceHandler;
			FDAVServer.OnRemoveResource += RemoveResourceHandler;
			FDAVServer.OnAfterRemoveResource += AfterRemoveResourceHandler;
			FDAVServer.OnBeforeDownloadResource += BeforeDownloadResourceHandler;
			FDAVServer.OnDownloadResource += DownloadResourceHandler;
			FDAVServer.OnReadResource += ReadResourceHandler;
			FDAVServer.OnDownloadResourceCompleted += DownloadResourceCompletedHandler;
			FDAVServer.OnBeforeUploadResource += BeforeUploadResourceHandler;
			FDAVServer.OnUploadResource += UploadResourceHandler;
			FDAVServer.OnWriteResource += WriteResourceHandler;
			FDAVServer.OnUploadResourceCompleted += UploadResourceCompletedHandler;
			FDAVServer.OnListSubresources += tsbWebDAVListSubresourcesEventCallback;
			FDAVServer.OnListProperties += tsbWebDAVListPropertiesEventCallback;
			FDAVServer.OnBeforeWriteProperties += BeforeWritePropertiesHandler;
			FDAVServer.OnWriteProperty += WritePropertyHandler;
			FDAVServer.OnAfterWriteProperties += AfterWritePropertiesHandler;
			FDAVServer.OnBeforeReadProperties += BeforeReadPropertiesHandler;
			FDAVServer.OnReadProperty += ReadPropertyHandler;
			FDAVServer.OnAfterReadProperties += AfterReadPropertiesHandler;
			FDAVServer.OnRemoveProperty += RemovePropertyHandler;
		}
		
		// Additional procedures
		protected internal int GetUserStatusCode(object ServerThread) {
			int Result;
			
			// Returns the code stored on the sender's server thread, or 0 when the sender is not a
			// WebDAV server thread. A result of 0 means no host override, and the After handlers
			// then fall back to MergeStatusCode.
			if (ServerThread is SBWebDAVServer.TElSimpleWebDAVServerThread) {
					Result = (ServerThread as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode;
				} else {
					Result = 0;
				}
			
			return Result;
		}
		/// <summary>
		/// Scans the server's client threads linearly by connection id and returns 0 when no thread
		/// matches. That is the same value that means no override.
		/// </summary>
		protected internal int FindUserStatusCode(long ConnectionId) {
			int Result = 0;
			
			SBWebDAVServer.TElSimpleWebDAVServerThread ServerThread;
			
			int Count = FDAVServer.ThreadCount;
			
			for (int I = 0; I < Count; I++) {
				ServerThread = FDAVServer[I] as SBWebDAVServer.TElSimpleWebDAVServerThread;
				if (ServerThread.ConnectionId == ConnectionId) {
						Result = ServerThread.UserStatusCode;
						break;
					}
			}
			return Result;
		}
		protected internal void SetUserStatusCode(object ServerThread, int StatusCode) {
			if (ServerThread is SBWebDAVServer.TElSimpleWebDAVServerThread) {
					(ServerThread as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode = StatusCode;
				}
		}
		/// <summary>
		/// Writes the code onto the first thread whose ConnectionId matches; with no match nothing
		/// is stored. This is the path by which the HTTPStatusCode config setting reaches the After
		/// handlers, which read the code back from the same thread.
		/// </summary>
		protected internal void SetStatusCodeByConnection(long ConnectionId, int StatusCode) {
			SBWebDAVServer.TElSimpleWebDAVServerThread ServerThread;
				
			int Count = FDAVServer.ThreadCount;
			
			for (int I = 0; I < Count; I++) {
				ServerThread = FDAVServer[I] as SBWebDAVServer.TElSimpleWebDAVServerThread;
				if (ServerThread.ConnectionId == ConnectionId) {
						ServerThread.UserStatusCode = StatusCode;
						break;
					}
			}
		}
		
		
		// Events handlers
		protected internal virtual void AuthAttemptHandler(object Sender,
			long ConnectionId, string HTTPMethod, string URI, string AuthMethod, string Username, string Password, ref bool Allow) {
			// Unlike the other handlers, Allow is wrapped and unwrapped even with no sink, so in
			// that case the value the server passed in comes back unchanged.
			bool[] AllowRef = ApiHelper.ToBoolRef(Allow);
			
			if (FEventSink != null) {
					(FEventSink as IWebDavEvents).FireAuthAttempt(ConnectionId, HTTPMethod, URI, AuthMethod, Username, Password, AllowRef);
				}
			
			Allow = ApiHelper.FromBoolRef(AllowRef);
		}
		protected internal virtual void QueryQuotaHandler(object Sender,
			long ConnectionId, string Path, ref long AvailableBytes, ref long UsedBytes) {
			long[] AvailableRef;
			
			long[] UsedRef;
			
			// Both counters change only when a sink is present; without one the server keeps the
			// values it passed in.
			if (FEventSink != null) {
					AvailableRef = ApiHelper.ToLongRef(AvailableBytes);
					UsedRef = ApiHelper.ToLongRef(UsedBytes);
					
					(FEventSink as IWebDavEvents).FireQueryQuota(ConnectionId, Path, AvailableRef, UsedRef);
					
					AvailableBytes = ApiHelper.FromLongRef(AvailableRef);
					UsedBytes = ApiHelper.FromLongRef(UsedRef);
				}
		}
		protected internal void tsbsimpleWebDavBeforeRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase) {
			bool[] AcceptRef;
			
			string Method = null;
			
			if (FEventSink != null) {
					AcceptRef = ApiHelper.ToBoolRef(Accept);
					
					// Turns the numeric request method into a name: 0 through 7 map as listed, so
					// a value of 6 reaches the host as PUT. A value of 8 takes the name from
					// CustomMethod, and any other value leaves Method null.
					switch ((int)Params.Method) {
						case 0:
							Method = "GET";
						break;
						case 1:
							Method = "POST";
						break;
						case 2:
							Method = "HEAD";
						break;
						case 3:
							Method = "OPTIONS";
						break;
						case 4:
							Method = "DELETE";
						break;
						case 5:
							Method = "TRACE";
						break;
						case 6:
							Method = "PUT";
						break;
						case 7:
							Method = "CONNECT";
						break;
						case 8:
							Method = Params.CustomMethod;
						break;
					}
					(FEventSink as IWebDavEvents).FireBeforeRequest(ConnectionId, Method, Params.URL, AcceptRef);
					
					Accept = ApiHelper.FromBoolRef(AcceptRef);
					
					// A rejection from the host becomes a 405 reply with the reason Method Not
					// Allowed. When the host accepts, StatusCode and ReasonPhrase keep whatever
					// the server passed in.
					if (!Accept) {
							
							StatusCode = 405;
							ReasonPhrase = @"Method Not Allowed";
						}
				}
		}
		/// <summary>
		/// Only the connection id reaches the host; the prepared Headers list is not passed on.
		/// </summary>
		protected internal virtual void tsbsimpleWebDavPreparedHeadersEventCallback(object Sender, long ConnectionId, SBStringList.TElStringList Headers) {
			if (FEventSink != null) {
					(FEventSink as IWebDavEvents).FireHeadersPrepared(ConnectionId);
				}
		}
		/// <summary>
		/// The Before handlers hand Action to the host and copy back whatever it leaves. The
		/// connection id comes from Sender through GetConnectionId.
		/// </summary>
		protected internal void BeforeCustomRequestHandler(object Sender, string Method, string Url, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeCustomRequest(GetConnectionId(Sender), Method, Url, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void CustomRequestHandler(object Sender, string Method, string Url, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// ErrorCode is converted with ToUserErrorCode for the host, and the host's
					// answer is converted with FromUserErrorCode for the server. Every main
					// handler below uses the same pair, so a change to one direction must keep the
					// other in step.
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireCustomRequest(GetConnectionId(Sender), Method, Url, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterCustomRequestHandler(object Sender, string Method, string Url, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// The thread's stored code is cleared first, so a value left from an earlier
					// request on the same connection cannot leak into this one. Only a code set
					// through HTTPStatusCode during the event counts.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterCustomRequest(GetConnectionId(Sender), Method, Url, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					// A nonzero stored code wins outright; otherwise the host's returned code is
					// merged with the server's. Example: if the host sets HTTPStatusCode to 423
					// for this connection inside the event, StatusCode becomes 423 whatever
					// CodeRef holds. If it sets nothing, GetUserStatusCode gives 0 and
					// MergeStatusCode decides.
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeLockResourceHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeLockObject(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void tsbWebDAVLockResourceEventCallback(object Sender,
			string Path, string Owner, SBWebDAVCommon.TSBWebDAVLockScope Scope, SBWebDAVCommon.TSBWebDAVDepth Depth, long Timeout, ref string Token) {
			bool Exclusive;
			
			string[] TokenRef;
			
			if (FEventSink != null) {
					// Only the exclusive scope maps to true, so any other scope value reaches the
					// host as false.
					Exclusive = Scope == SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive;
					
					// The host may supply the lock token, and whatever string it leaves in
					// TokenRef is returned to the server.
					TokenRef = ApiHelper.ToStringRef(Token);
					
					(FEventSink as IWebDavEvents).FireLockObject(GetConnectionId(Sender), Path, Owner, Exclusive, WebDavHelper.GetWebDAVDepth(Depth), Timeout, TokenRef);
					
					Token = ApiHelper.FromStringRef(TokenRef);
				}
		}
		protected internal void AfterLockResourceHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Same override order as the custom-request After handler: reset the stored
					// code, fire the event, then use the stored code or the merged one.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterLockObject(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeRefreshLockHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeRefreshLock(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void RefreshLockHandler(object Sender, string Path, string Token, long Timeout, ref bool Success) {
			bool[] SuccessRef;
			
			if (FEventSink != null) {
					SuccessRef = ApiHelper.ToBoolRef(Success);
					
					(FEventSink as IWebDavEvents).FireRefreshLock(GetConnectionId(Sender), Path, Token, Timeout, SuccessRef);
					
					// Success is returned exactly as the host left it; without a sink the server's
					// own value stands.
					Success = ApiHelper.FromBoolRef(SuccessRef);
				}
		}
		protected internal void AfterRefreshLockHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// The reset must come before the event; otherwise a code stored for an earlier
					// request on this connection would override this refresh.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterRefreshLock(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeUnlockResourceHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeUnlockObject(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void UnlockResourceHandler(object Sender, string Path, string Token, ref bool Success) {
			bool[] SuccessRef;
			
			if (FEventSink != null) {
					SuccessRef = ApiHelper.ToBoolRef(Success);
					
					(FEventSink as IWebDavEvents).FireUnlockObject(GetConnectionId(Sender), Path, Token, SuccessRef);
					
					// The host decides the unlock result for the given token, and its answer
					// replaces Success.
					Success = ApiHelper.FromBoolRef(SuccessRef);
				}
		}
		protected internal void AfterUnlockResourceHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Uses the same reset, fire and override order as the other After handlers.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterUnlockObject(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeCreateCollectionHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeCreateCollection(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void CreateCollectionHandler(object Sender, string Path, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// Same ErrorCode round trip as the other main handlers; with no sink,
					// ErrorCode stays as the server passed it.
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireCreateCollection(GetConnectionId(Sender), Path, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterCreateCollectionHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// A code stored through HTTPStatusCode during FireAfterCreateCollection takes
					// precedence over the merged result.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterCreateCollection(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeCreateCalendarHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeCreateCalendar(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void CreateCalendarHandler(object Sender, string Path, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireCreateCalendar(GetConnectionId(Sender), Path, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterCreateCalendarHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Calendar creation follows the collection pattern exactly: reset, fire, then
					// either the stored code or the merged one.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterCreateCalendar(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeRenameResourceHandler(object Sender, string OldPath, string NewPath, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeRenameObject(GetConnectionId(Sender), OldPath, NewPath, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void RenameResourceHandler(object Sender,
			string OldPath, string NewPath, bool Overwrite, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// Overwrite is passed to the host unchanged, and only the converted error code
					// flows back.
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireRenameObject(GetConnectionId(Sender), OldPath, NewPath, Overwrite, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterRenameResourceHandler(object Sender, string OldPath, string NewPath, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Uses the override order shared by the After handlers for rename completion
					// as well.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterRenameObject(GetConnectionId(Sender), OldPath, NewPath, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeCopyResourceHandler(object Sender, string OldPath, string NewPath, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeCopyObject(GetConnectionId(Sender), OldPath, NewPath, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void tsbWebDAVCopyResourceEventCallback(object Sender,
			string OldName, string NewName, bool Overwrite, SBWebDAVCommon.TSBWebDAVDepth Depth, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// Depth is converted with WebDavHelper.GetWebDAVDepth, the same conversion the
					// lock handler uses.
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireCopyObject(GetConnectionId(Sender), OldName, NewName, Overwrite, WebDavHelper.GetWebDAVDepth(Depth), CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterCopyResourceHandler(object Sender, string OldPath, string NewPath, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// After a copy, a code the host stores for this connection replaces the merged
					// status.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterCopyObject(GetConnectionId(Sender), OldPath, NewPath, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeRemoveResourceHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeRemoveObject(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void RemoveResourceHandler(object Sender, string Path, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireRemoveObject(GetConnectionId(Sender), Path, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterRemoveResourceHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Same reset, fire and override order for removal.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterRemoveObject(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeDownloadResourceHandler(object Sender, ref string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// Path is received by ref but handed to the host by value, so the host cannot
					// change the download path through this handler.
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeDownloadObject(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void DownloadResourceHandler(object Sender, string Path, long Position, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireDownloadObject(GetConnectionId(Sender), Path, Position, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void ReadResourceHandler(object Sender,
			ref byte[] Buffer, int Count, out int Read, ref int ErrorCode) {
			int[] CodeRef;
				
			byte[] Data;
			
			// Read is assigned before the sink check so the out parameter is defined on every
			// path; with no sink the server sees 0 bytes read.
			Read = 0;
			
			if (FEventSink != null) {
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					try {
							(FEventSink as IWebDavEvents).FireReadObject(GetConnectionId(Sender), Count, CodeRef);
							
							// The host is expected to fill the per-connection buffer through
							// SetClientBuffer while FireReadObject runs. Up to Count bytes of it
							// are copied into the server's buffer, and the number of bytes copied
							// is reported as Read.
							Data = BufferStore.GetBuffer(GetConnectionId(Sender), @"");
							
							// Example: Count 4096 with a host buffer of 10000 bytes gives Read
							// 4096, and the remaining 5904 bytes are dropped with the buffer. A
							// missing buffer gives Read 0. Buffer must hold at least Count bytes,
							// since up to that many are moved into it from offset 0.
							Read = Math.Min(Data != null ? Data.Length : 0, Count);
							
							SBBufferUtils.__Global.SBMove(Data, 0, Buffer, 0, Read);
							
							ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
						
						} finally {
							
							// Removing the buffer in finally clears it even if the host event
							// throws, so the next read on this connection starts empty and cannot
							// repeat old data. If FireReadObject throws, ErrorCode is left as it
							// came in.
							BufferStore.RemoveBuffer(GetConnectionId(Sender), @"");
						}
				}
		}
		protected internal void DownloadResourceCompletedHandler(object Sender, string Path, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireDownloadObjectCompleted(GetConnectionId(Sender), Path, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void BeforeUploadResourceHandler(object Sender, ref string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeUploadObject(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void UploadResourceHandler(object Sender, string Path, long Position, uint Mode, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireUploadObject(GetConnectionId(Sender), Path, Position, Mode == 2, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void WriteResourceHandler(object Sender, byte[] Buffer, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					int Length = Buffer != null ? Buffer.Length : 0;
					
					// The incoming bytes are stored before the event so the host can fetch them
					// through GetClientBuffer while FireWriteObject runs. A null Buffer is stored
					// with length 0.
					BufferStore.WriteBuffer(GetConnectionId(Sender), @"", Buffer, 0, Length);
					
					try {
							(FEventSink as IWebDavEvents).FireWriteObject(GetConnectionId(Sender), CodeRef);
						
						} finally {
							
							// The buffer is dropped in finally, so the next chunk on this
							// connection cannot see these bytes. ErrorCode is converted only when
							// the event returns without throwing.
							BufferStore.RemoveBuffer(GetConnectionId(Sender), @"");
						}
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void UploadResourceCompletedHandler(object Sender, string Path, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireUploadObjectCompleted(GetConnectionId(Sender), Path, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void BeforeReadPropertiesHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// Property reads are reported to the host as browse events, and the After
					// counterpart fires FireAfterBrowse.
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeBrowse(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void tsbWebDAVListSubresourcesEventCallback(object Sender, string Path, bool Recursive, SBStringList.TElStringList Entries, ref int ErrorCode) {
			int I;
			
			string Text;
			
			string[] Items;
			
			int Code;
			
			int[] CodeRef;
			
			string[] TextRef;
			
			if (FEventSink != null) {
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					// The host returns all entries in one string separated by LineSeparator, which
					// ResetState sets to CRLF.
					TextRef = ApiHelper.ToStringRef(@"");
					
					(FEventSink as IWebDavEvents).FireListSubObjects(GetConnectionId(Sender), Path, Recursive, TextRef, CodeRef);
					
					Code = ApiHelper.FromIntRef(CodeRef);
					
					// Entries are added only when the host's raw code equals 1, checked before
					// conversion back to the server's code. Example: a host reply of a CRLF b with
					// code 1 adds a and b; any other code adds nothing but still passes through
					// FromUserErrorCode.
					if (Code == 1) {
							Text = ApiHelper.FromStringRef(TextRef);
							
							Items = ApiHelper.SplitString(Text, LineSeparator, true);
							
							if (Items != null) {
									for (I = 0; I < Items.Length; I++) {
											Entries.Add(Items[I]);
										}
								}
						}
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(Code);
				}
		}
		protected internal void tsbWebDAVListPropertiesEventCallback(object Sender, string Path, SBStringList.TElStringList Properties) {
			int I;
			string Text;
			string[] Items;
			string[] TextRef;
			
			if (FEventSink != null) {
					
					TextRef = ApiHelper.ToStringRef(@"");
					
					(FEventSink as IWebDavEvents).FireListAttributes(GetConnectionId(Sender), Path, TextRef);
					
					Text = ApiHelper.FromStringRef(TextRef);
					
					// No error code is involved here, so whenever a sink is set the host's text is
					// split and each item is added in order.
					Items = ApiHelper.SplitString(Text, LineSeparator, true);
					
					if (Items != null) {
							for (I = 0; I < Items.Length; I++) {
									Properties.Add(Items[I]);
								}
						}
				}
		}
		protected internal void ReadPropertyHandler(object Sender,
			string Path, string NamespaceUri, string PropertyName, ref string Value, ref int ErrorCode) {
			string[] ValueRef;
			int[] CodeRef;
			
			if (FEventSink != null) {
					// The host starts from an empty value rather than the incoming Value, and
					// whatever it leaves replaces Value for the server.
					ValueRef = ApiHelper.ToStringRef(@"");
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireReadAttribute(GetConnectionId(Sender), Path, NamespaceUri, PropertyName, ValueRef, CodeRef);
					
					Value = ApiHelper.FromStringRef(ValueRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterReadPropertiesHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Property-read completion uses the same override order: clear, fire
					// FireAfterBrowse, then the stored or the merged code.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterBrowse(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		protected internal void BeforeWritePropertiesHandler(object Sender, string Path, ref int Action) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					CodeRef = ApiHelper.ToIntRef(Action);
					
					(FEventSink as IWebDavEvents).FireBeforeSetAttributes(GetConnectionId(Sender), Path, CodeRef);
					
					Action = ApiHelper.FromIntRef(CodeRef);
				}
		}
		protected internal void WritePropertyHandler(object Sender, string Path,
			string NamespaceUri, string PropertyName, string Value, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// The namespace, name and new value go to the host unchanged, and only the
					// converted error code comes back.
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireSetAttribute(GetConnectionId(Sender), Path, NamespaceUri, PropertyName, Value, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void RemovePropertyHandler(object Sender, string Path, string NamespaceUri, string PropertyName, ref int ErrorCode) {
			int[] CodeRef;
			
			if (FEventSink != null) {
					// Property removal is reported to the host as FireClearAttribute, with the
					// usual ErrorCode round trip.
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToUserErrorCode(ErrorCode));
					
					(FEventSink as IWebDavEvents).FireClearAttribute(GetConnectionId(Sender), Path, NamespaceUri, PropertyName, CodeRef);
					
					ErrorCode = ErrorHandler2.FromUserErrorCode(ApiHelper.FromIntRef(CodeRef));
				}
		}
		protected internal void AfterWritePropertiesHandler(object Sender, string Path, ref int StatusCode) {
			int[] CodeRef;
			
			int UserCode = 0;
			
			if (FEventSink != null) {
					
					// Same reset, fire and override order for property writes.
					this.SetUserStatusCode(Sender, 0);
					
					CodeRef = ApiHelper.ToIntRef(ErrorHandler2.ToAfterStatusCode(StatusCode));
					
					(FEventSink as IWebDavEvents).FireAfterSetAttributes(GetConnectionId(Sender), Path, CodeRef);
					
					UserCode = this.GetUserStatusCode(Sender);
					
					if (UserCode != 0) {
							StatusCode = UserCode;
						} else {
							StatusCode = ErrorHandler2.MergeStatusCode(ApiHelper.FromIntRef(CodeRef), StatusCode);
						}
				}
		}
		
		public UserList GetCurrentUsers() {
			UserList Result = CurrentUsers;
												
			return Result;
		}
		public void SetCurrentUsers(UserList Value) {
			// Assigning the list already held does nothing. Otherwise the contents are copied into
			// UserStore and CurrentUsers points at UserStore, never at the caller's list, so later
			// changes to Value do not reach the component. Null empties UserStore and makes Users
			// read back null.
			if (Value != CurrentUsers) {
					if (Value != null) {
							
							UserStore.Assign((ElementList)Value);
							
							CurrentUsers = UserStore;
						} else {
							UserStore.Clear();
							CurrentUsers = null;
						}
				}
		}
		public string GetDocumentRoot() {
			string Result = FDAVServer.DocumentRoot;
						
			return Result;
		}
		public void SetDocumentRoot(string Value) {
			FDAVServer.DocumentRoot = Value;
		}
		public string GetMetadataRoot() {
			string Result = FDAVServer.MetadataRoot;
						
			return Result;
		}
		public void SetMetadataRoot(string Value) {
			FDAVServer.MetadataRoot = Value;
		}
		public string GetAuthRealm() {
			string Result = FDAVServer.AuthRealm;
						
			return Result;
		}
		public void SetAuthRealm(string Value) {
			FDAVServer.AuthRealm = Value;
		}
		public int GetAuthDigestExpire() {
			int Result = FDAVServer.AuthDigestExpire;
						
			return Result;
		}
		public void SetAuthDigestExpire(int Value) {
			FDAVServer.AuthDigestExpire = Value;
		}
		public int GetAuthMethods() {
			// Bit 1 reflects AuthBasic and bit 2 reflects AuthDigest, so with both enabled the
			// result is 3.
			int Result = 0;
						
			if (FDAVServer.AuthBasic)
				Result |= 1;
			if (FDAVServer.AuthDigest)
				Result |= 2;
			return Result;
		}
		public void SetAuthMethods(int Value) {
			// Each flag is set from its own bit. For example, 2 enables digest and disables basic,
			// and 0 turns both off.
			FDAVServer.AuthBasic = ((Value & 1) == 1);
			FDAVServer.AuthDigest = ((Value & 2) == 2);
		}
		public int GetMetadataFlushTimeout() {
			// This property is the server value divided by 1000. Integer division truncates, so a
			// server value of 2500 reads back as 2.
			int Result = FDAVServer.MetadataFlushTimeout / 1000;
						
			return Result;
		}
		public void SetMetadataFlushTimeout(int Value) {
			// Multiplies by 1000 on the way in, so 5 stores 5000 on the server.
			FDAVServer.MetadataFlushTimeout = Value * 1000;
		}
		public ListEntryInfo GetFileEntry() {
			ListEntryInfo Result = FileEntry;
						
			return Result;
		}
		public void SetFileEntry(ListEntryInfo Value) {
			// The previous entry is released through FreeAndNil, and FileEntry takes the reference
			// that call leaves. A non-null Value is then copied into a new ListEntryInfo, so the
			// component never keeps the caller's object.
			object Entry = FileEntry;
			
			ApiHelper.FreeAndNil(ref Entry);
			
			FileEntry = Entry as ListEntryInfo;
			
			if (Value != null) {
					
					FileEntry = new ListEntryInfo();
					
					FileEntry.Assign(Value);
				}
		}
		
		protected internal override string GetConfigValue(string Name) {
			string Result = base.GetConfigValue(Name);
								
			return Result;
		}
		protected internal override void SetConfigValue(string Name, string Value) {
			string SettingName;
			
			long ConnectionId;
			
			// Name is split into a setting name and an index. A name that does not yield exactly
			// two parts returns here without reaching the base class either.
			string[] Parts = ApiHelper.ParseIndexedName(Name);
			
			if (Parts == null || Parts.Length != 2)
				return;
			
			if((Parts[1] ?? "").Length > 0) {
					
					SettingName = Parts[0];
					
					// The index is read as the connection id, so an index of 42 targets connection
					// 42. A non-numeric index, or no index at all, gives -1.
					ConnectionId = SBStrUtils.__Global.StrToInt64Def(Parts[1], -1);
				} else {
					
					SettingName = Parts[0];
					
					ConnectionId = -1;
				}
			
			if (ApiHelper.SameText(SettingName, @"HTTPStatusCode")) {
					
					// The status is stored on the matching connection's thread, where the After
					// handlers pick it up. A Value that does not parse becomes 0, which those
					// handlers treat as no override. An id of -1 matches only a thread whose
					// ConnectionId is -1.
					SetStatusCodeByConnection(ConnectionId, GetDescriptor().ParseInt(Value, 0));
				} else {
					
					base.SetConfigValue(Name, Value);
				}
		}
		protected internal override void DoReset() {
			// The base reset runs first, and then this component's stores and handler subscription
			// are reset.
			base.DoReset();
			ResetState();
		}
		public WebDavServerComponent(object Owner, object Parent) : base (Owner, Parent) {

			// The stores are created before ResetState, which clears them and would throw on null
			// fields. CurrentUsers starts out pointing at UserStore.
			UserStore = new UserList();
			CurrentUsers = UserStore;
			FileEntryStore = new FileEntryStorage();
			BufferStore = new BufferStorage();
			
			ResetState();
		}
		public override void Destroy() {
			// Each store is passed through FreeAndNil via an object local, and the field takes
			// back what that call leaves, before the base class is destroyed.
			object Item = UserStore;
			ApiHelper.FreeAndNil(ref Item);
			UserStore = Item as UserList;
			Item = BufferStore;
			ApiHelper.FreeAndNil(ref Item);
			BufferStore = Item as BufferStorage;
			Item = FileEntryStore;
			ApiHelper.FreeAndNil(ref Item);
			FileEntryStore = Item as FileEntryStorage;
			base.Destroy();
		}
		public static void RegisterComponent() {
			RegisterDescriptor(ComponentFactory.Instance);
		}
		public static void UnregisterComponent() {
			UnregisterDescriptor(ComponentFactory.Instance);
		}
		public override void StartServer() {
			int I;
			
			// The server's user list is rebuilt from UserStore on every start. The uniqueness
			// setting is copied first, then the list is cleared and each stored user's NativeUser
			// is added in order.
			FDAVServer.Users.UniqueUsernames = UserStore.UniqueNames;
			FDAVServer.Users.Clear();
			
			int Q = UserStore.Count;
			
			I = 0;
			
			// The guard keeps an empty store out of the do-while, so a Q of 0 adds nobody. A Q of
			// 3 adds indexes 0, 1 and 2.
			if (I < Q) {
				
				do {
					FDAVServer.Users.AddUniversalUser(UserStore.GetUser(I).NativeUser);
					I++;
				} while (I != Q);
			}
			// The internal notification goes out after the users are loaded and before the base
			// start.
			NotifyInternal(0, @"CWebDAVServer.BeforeStartServer.WebDAVServer", FServer);
			
			base.StartServer();
		}
		public override void StopServer() {
			NotifyInternal(0, @"CWebDAVServer.BeforeStopServer.WebDAVServer", FServer);
			
			// Metadata is flushed after the stop notification and before the base stop.
			FDAVServer.FlushMetadata();
			
			base.StopServer();
		}
		[Operation("GetClientBuffer")]
		public byte[] GetClientBuffer(long ConnectionId) {
			// Once a read or write handler finishes, it has removed the connection's buffer. A
			// call made then sees whatever GetBuffer returns for a missing entry, not the data
			// that was exchanged.
			byte[] Result = BufferStore.GetBuffer(ConnectionId, @"");
			
			return Result;
		}
		public void ReceiveData(long ConnectionId, string Name, System.IO.Stream Data) {
		}
		public byte[] GetClientData(long ConnectionId, string Name) {
			byte[] Result = ApiHelper.EmptyBytes();
			
			return Result;
		}
		public string GetRequestHeader(long ConnectionId, string HeaderName) {
			string Result = "";
																																
			return Result;
		}
		public string GetRequestBody(long ConnectionId, string Name) {
			string Result = "";
																																
			return Result;
		}
		public string GetResponseHeader(long ConnectionId, string HeaderName) {
			string Result = null;
																						
			// Failures go to HandleException with a fixed message; if that call returns, the null
			// initial Result is returned.
			try {
					Result = FDAVServer.GetResponseHeader(ConnectionId, HeaderName);
				} catch(Exception Ex) {
					ErrorHandler2.HandleException(Ex, "Failed to read the response data");
			}
			return Result;
		}
		public bool IsConnectionActive(long ConnectionId, string Name, string Value) {
			bool Result = false;
																												
			return Result;
		}
		public string GetRequestUrl(long ConnectionId) {
			string Result = "";
																																
			return Result;
		}
		public void OnCustomEvent(long ConnectionId, string Name, string Value, string Data) {
		}
		public void OnCustomEventWithData(long ConnectionId, string Name, string Value, string Data) {
		}
		public void OnCustomEventBytes(long ConnectionId, byte[] Data, string Name, string Value) {
		}
		public void OnCustomEventStream(long ConnectionId, System.IO.Stream Data, bool Close, string Name, string Value) {
		}
		public void OnCustomEventStatus(long ConnectionId, int Status) {
		}
		public byte[] ProcessGenericRequest(long ConnectionId, byte[] Request) {
			byte[] Result;
									
			// A request is refused when a client thread with the same id already exists, and also
			// when there is no request data. Both cases raise the same error code.
			if (FDAVServer.GetClientThreadByID((int)ConnectionId) != null) {
					ApiHelper.RaiseError(1048577, "Connection with the specified ID already exists");
				}
			if (Request == null || Request.Length == 0)
				ApiHelper.RaiseError(1048577, "No input data");
			
			Result = FDAVServer.ProcessGenericRequest(ConnectionId, Request);
						
			return Result;
		}
		public void ProcessGenericRequestWithStreams(long ConnectionId, string Headers, System.IO.Stream Input, System.IO.Stream Output) {
									
			if (FDAVServer.GetClientThreadByID((int)ConnectionId) != null) {
					ApiHelper.RaiseError(1048577, "Connection with the specified ID already exists");
				}
			// Here the headers text must be non-empty instead of a byte request, and Input and
			// Output are handed to the server as given.
			if (ApiHelper.IsEmpty(Headers)) {
					
					ApiHelper.RaiseError(1048577, "No request headers provided");
				}
			FDAVServer.ProcessGenericRequest(ConnectionId, Headers, Input, Output);
		}
		[Operation("SetClientBuffer")]
		public void SetClientBuffer(long ConnectionId, byte[] Buffer) {
			// Stores the bytes under the empty name for this connection. A read handler takes up
			// to Count of them and then drops the buffer, so each read needs a fresh call during
			// its event.
			BufferStore.SetBuffer(ConnectionId, @"", Buffer);
		}
		[Operation("SetClientFileEntry")]
		public void SetClientFileEntry(long ConnectionId) {
			// Records the component's current FileEntry for this connection. A later SetFileEntry
			// replaces FileEntry with a new object.
			FileEntryStore.SetEntry(ConnectionId, FileEntry);
		}

		/// <summary>
		/// Reads return CurrentUsers, and writes go through SetCurrentUsers, which copies the list
		/// into UserStore.
		/// </summary>
		public UserList Users {
			get{
				
				 return GetCurrentUsers();
			} set{
				
				 SetCurrentUsers(value);
			}
		}

		/// <summary>
		/// Every instance returns the shared factory singleton.
		/// </summary>
		public override Components.ComponentDescriptor GetDescriptor() {
			return ComponentFactory.Instance;
		} 
		
		/// <summary>
		/// Registers through the base descriptor registry. ComponentFactory.Register calls back
		/// into this method.
		/// </summary>
		public static void RegisterDescriptor(Components.ComponentDescriptor Descriptor) {
			ComponentBase4.ComponentDescriptorBase.Registry.Register();
		}
		public static void UnregisterDescriptor(Components.ComponentDescriptor Descriptor) {
			ComponentBase4.ComponentDescriptorBase.Registry.Unregister();
		}
		/// <summary>
		/// Singleton descriptor created in the static constructor. It reports the component type
		/// and builds new instances for the given owner and parent.
		/// </summary>
		public class ComponentFactory : ComponentBase4.ComponentDescriptorBase {
			public static readonly ComponentFactory Instance;
			protected internal ComponentFactory() {
				
			}
			static ComponentFactory() {
				Instance = new ComponentFactory();
			}
			public override Type GetComponentType() {
				return typeof(WebDavServerComponent);
			}
			public override object CreateInstance(object Owner, object Parent) {
				return new WebDavServerComponent(Owner, Parent);
			}
			public override void Register() {
				WebDavServerComponent.RegisterDescriptor(this);
			}
			public override void Unregister() {
				WebDavServerComponent.UnregisterDescriptor(this);
			}
		}
	}
}
