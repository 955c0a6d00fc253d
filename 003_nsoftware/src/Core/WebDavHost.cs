/*
 * Hosts a TElSimpleWebDAVServer inside the TLS server host and turns each of its callbacks into a
 * call on an IWebDavEvents sink. Each handler that fires the sink wraps its by-ref values in
 * one-element arrays, fires the sink, then unpacks whatever the sink wrote back. Many of them also
 * translate error codes between the library's form and the sink's form. Each server thread carries
 * a user status code that lets the sink choose the HTTP status: most handlers zero it before
 * firing, and the After handlers and the status-code event use it whenever it is non-zero. Read
 * and write payloads pass through the Buffers cache, keyed by connection id, which is filled and
 * emptied around each sink call. Users, roots, auth settings and the request and response helpers
 * pass straight through to the server, and Start copies the user list into it before the base host
 * starts.
 */
using System;
using System.IO;
using SBBufferUtils;
using SBHTTPSServer;
using SBStringList;
using SBWebDAVCommon;
using SBWebDAVServer;
using SBSSLServer;
using SBStrUtils;
namespace Core {
    /// <summary>
    /// Keeps a typed WebDAV server next to the base TLS host, plus a user list, a file entry
    /// template and per-connection byte and entry caches that the sink fills through public
    /// methods.
    /// </summary>
    public class WebDavHost : TlsServerHost {
        /// <summary>
        /// Typed view of the server that CreateServer builds. Every handler, setting accessor and
        /// request helper dereferences it, so it must be set before ResetState wires the events.
        /// </summary>
        protected internal SBWebDAVServer.TElSimpleWebDAVServer FDAVServer;
        /// <summary>
        /// Collection owned by the host; SetUsers copies into it and Start pushes its users into
        /// FDAVServer.Users.
        /// </summary>
        protected internal UserCollection UserList;
        /// <summary>
        /// What GetUsers returns. It is UserList after construction or after a non-null SetUsers,
        /// and null after SetUsers(null).
        /// </summary>
        protected internal UserCollection UserSource;
        /// <summary>
        /// Template entry that SetFileEntry replaces with a fresh copy; SetClientFileEntry stores
        /// it in FileTable under a connection id.
        /// </summary>
        protected internal WebDavEntryData FileEntry;
        /// <summary>
        /// Byte arrays keyed by connection id under the empty name. They carry read and write
        /// payloads between the handlers and the sink.
        /// </summary>
        protected internal ArrayCache Buffers;
        /// <summary>
        /// Per-connection store filled by SetClientFileEntry and emptied by ResetState.
        /// </summary>
        protected internal BufferCache FileTable;
        /// <summary>
        /// Returns the host to its starting state: empties users, file table and buffers, restores
        /// the CRLF list delimiter and subscribes the handlers. The constructor and ClearState both
        /// call it, and because WireServerEvents uses FDAVServer, the server must already exist
        /// when it runs.
        /// </summary>
        internal void ResetState() {
            UserList.Clear();
            FileTable.Clear();
            Buffers.ClearEntries();
            // Delimiter for splitting the single string the sink returns from the list callbacks
            // into separate entries.
            ListDelimiterValue = "\r\n";
            WireServerEvents();
        }
        /// <summary>
        /// Builds the WebDAV server as the base SSL server type and keeps a typed reference in
        /// FDAVServer for the rest of the class.
        /// </summary>
        protected internal override SBSSLServer.TElSimpleSSLServer CreateServer() {
            SBSSLServer.TElSimpleSSLServer server = new SBWebDAVServer.TElSimpleWebDAVServer();
            FDAVServer = server as SBWebDAVServer.TElSimpleWebDAVServer;
            // Enabled once when the server is created; nothing else in this class changes it.
            FDAVServer.DeleteWithProperties = true;
            return server;
        }
        /// <summary>
        /// Accepts only sinks that implement IWebDavEvents; any other sink leaves EventSink as it
        /// was. The handlers later cast EventSink back to IWebDavEvents before firing.
        /// </summary>
        protected internal override void SetEventSink(object sink, object context) {
            if (sink is IWebDavEvents) {
                EventSink = (IWebDavEvents)sink as IConnectionEvents;
            }
        }
        /// <summary>
        /// Subscribes one handler to each server event. The property callbacks map onto the sink's
        /// names: reading properties goes to the browse handlers, while writing and removing
        /// properties go to the attribute handlers.
        /// </summary>
        protected internal virtual void WireServerEvents() {
            FDAVServer.OnQueryQuota += new SBWebDAVServer.TSBSimpleWebDAVQueryQuotaEvent(HandleQueryQuota);
            FDAVServer.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
            FDAVServer.OnBeforeRequest += new SBWebDAVServer.TSBSimpleWebDAVBeforeRequestEvent(tsbsimpleWebDavBeforeRequestEventCallback);
            FDAVServer.OnPreparedHeaders += new SBWebDAVServer.TSBSimpleWebDAVPreparedHeadersEvent(tsbsimpleWebDavPreparedHeadersEventCallback);
            FDAVServer.OnBeforeCustomRequest += new SBWebDAVServer.TSBWebDAVBeforeCustomRequestEvent(HandleBeforeCustomRequest);
            FDAVServer.OnCustomRequest += new SBWebDAVServer.TSBWebDAVCustomRequestEvent(HandleCustomRequest);
            FDAVServer.OnAfterCustomRequest += new SBWebDAVServer.TSBWebDAVAfterCustomRequestEvent(HandleAfterCustomRequest);
            FDAVServer.OnBeforeLockResource += new SBWebDAVServer.TSBWebDAVBeforeLockResourceEvent(HandleBeforeLockResource);
            FDAVServer.OnLockResource += new SBWebDAVServer.TSBWebDAVLockResourceEvent(tsbWebDAVLockResourceEventCallback);
            FDAVServer.OnAfterLockResource += new SBWebDAVServer.TSBWebDAVAfterLockResourceEvent(HandleAfterLockResource);
            FDAVServer.OnBeforeRefreshLock += new SBWebDAVServer.TSBWebDAVBeforeRefreshLockEvent(HandleBeforeRefreshLock);
            FDAVServer.OnRefreshLock += new SBWebDAVServer.TSBWebDAVRefreshLockEvent(HandleRefreshLock);
            FDAVServer.OnAfterRefreshLock += new SBWebDAVServer.TSBWebDAVAfterRefreshLockEvent(HandleAfterRefreshLock);
            FDAVServer.OnBeforeUnlockResource += new SBWebDAVServer.TSBWebDAVBeforeUnlockResourceEvent(HandleBeforeUnlockResource);
            FDAVServer.OnUnlockResource += new SBWebDAVServer.TSBWebDAVUnlockResourceEvent(HandleUnlockResource);
            FDAVServer.OnAfterUnlockResource += new SBWebDAVServer.TSBWebDAVAfterUnlockResourceEvent(HandleAfterUnlockResource);
            FDAVServer.OnBeforeCreateCollection += new SBWebDAVServer.TSBWebDAVBeforeCreateCollectionEvent(HandleBeforeCreateCollection);
            FDAVServer.OnCreateCollection += new SBWebDAVServer.TSBWebDAVCreateCollectionEvent(HandleCreateCollection);
            FDAVServer.OnAfterCreateCollection += new SBWebDAVServer.TSBWebDAVAfterCreateCollectionEvent(HandleAfterCreateCollection);
            FDAVServer.OnBeforeCreateCalendar += new SBWebDAVServer.TSBWebDAVBeforeCreateCalendarEvent(HandleBeforeCreateCalendar);
            FDAVServer.OnCreateCalendar += new SBWebDAVServer.TSBWebDAVCreateCalendarEvent(HandleCreateCalendar);
            FDAVServer.OnAfterCreateCalendar += new SBWebDAVServer.TSBWebDAVAfterCreateCalendarEvent(HandleAfterCreateCalendar);
            FDAVServer.OnBeforeRenameResource += new SBWebDAVServer.TSBWebDAVBeforeRenameResourceEvent(HandleBeforeRenameResource);
            FDAVServer.OnRenameResource += new SBWebDAVServer.TSBWebDAVRenameResourceEvent(HandleRenameResource);
            FDAVServer.OnAfterRenameResource += new SBWebDAVServer.TSBWebDAVAfterRenameResourceEvent(HandleAfterRenameResource);
            FDAVServer.OnBeforeCopyResource += new SBWebDAVServer.TSBWebDAVBeforeCopyResourceEvent(HandleBeforeCopyResource);
            FDAVServer.OnCopyResource += new SBWebDAVServer.TSBWebDAVCopyResourceEvent(tsbWebDAVCopyResourceEventCallback);
            FDAVServer.OnAfterCopyResource += new SBWebDAVServer.TSBWebDAVAfterCopyResourceEvent(HandleAfterCopyResource);
            FDAVServer.OnBeforeRemoveResource += new SBWebDAVServer.TSBWebDAVBeforeRemoveResourceEvent(HandleBeforeRemoveResource);
            FDAVServer.OnRemoveResource += new SBWebDAVServer.TSBWebDAVRemoveResourceEvent(HandleRemoveResource);
            FDAVServer.OnAfterRemoveResource += new SBWebDAVServer.TSBWebDAVAfterRemoveResourceEvent(HandleAfterRemoveResource);
            FDAVServer.OnBeforeDownloadResource += new SBWebDAVServer.TSBWebDAVBeforeDownloadResourceEvent(HandleBeforeDownloadResource);
            FDAVServer.OnDownloadResource += new SBWebDAVServer.TSBWebDAVDownloadResourceEvent(HandleDownloadResource);
            FDAVServer.OnReadResource += new SBWebDAVServer.TSBWebDAVReadResourceEvent(HandleReadResource);
            FDAVServer.OnDownloadResourceCompleted += new SBWebDAVServer.TSBWebDAVDownloadResourceCompletedEvent(HandleDownloadResourceCompleted);
            FDAVServer.OnBeforeUploadResource += new SBWebDAVServer.TSBWebDAVBeforeUploadResourceEvent(HandleBeforeUploadResource);
            FDAVServer.OnUploadResource += new SBWebDAVServer.TSBWebDAVUploadResourceEvent(HandleUploadResource);
            FDAVServer.OnWriteResource += new SBWebDAVServer.TSBWebDAVWriteResourceEvent(HandleWriteResource);
            FDAVServer.OnUploadResourceCompleted += new SBWebDAVServer.TSBWebDAVUploadResourceCompletedEvent(HandleUploadResourceCompleted);
            FDAVServer.OnListSubresources += new SBWebDAVServer.TSBWebDAVListSubresourcesEvent(tsbWebDAVListSubresourcesEventCallback);
            FDAVServer.OnListProperties += new SBWebDAVServer.TSBWebDAVListPropertiesEvent(tsbWebDAVListPropertiesEventCallback);
            FDAVServer.OnBeforeWriteProperties += new SBWebDAVServer.TSBWebDAVBeforeWritePropertiesEvent(HandleBeforeSetAttributes);
            FDAVServer.OnWriteProperty += new SBWebDAVServer.TSBWebDAVWritePropertyEvent(HandleSetAttribute);
            FDAVServer.OnAfterWriteProperties += new SBWebDAVServer.TSBWebDAVAfterWritePropertiesEvent(HandleAfterSetAttributes);
            FDAVServer.OnBeforeReadProperties += new SBWebDAVServer.TSBWebDAVBeforeReadPropertiesEvent(HandleBeforeBrowse);
            FDAVServer.OnReadProperty += new SBWebDAVServer.TSBWebDAVReadPropertyEvent(HandleReadProperty);
            FDAVServer.OnAfterReadProperties += new SBWebDAVServer.TSBWebDAVAfterReadPropertiesEvent(HandleAfterBrowse);
            FDAVServer.OnRemoveProperty += new SBWebDAVServer.TSBWebDAVRemovePropertyEvent(HandleClearAttribute);
            FDAVServer.OnStatusCode += new SBWebDAVServer.TSBWebDAVStatusCodeEvent(tsbWebDAVStatusCodeEventCallback);
        }
        /// <summary>
        /// Reads the user status code from the server thread that raised the event. Any other kind
        /// of sender yields 0, which every caller treats as no user code.
        /// </summary>
        protected internal int GetUserStatusCode(object sender) {
            int code;
            if (sender is SBWebDAVServer.TElSimpleWebDAVServerThread) {
                code = (sender as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode;
            } else {
                code = 0;
            }
            return code;
        }
        /// <summary>
        /// Linear search over the server's threads for the one with the given connection id. It
        /// returns that thread's user status code, or 0 when no thread matches or there are none.
        /// </summary>
        protected internal int FindUserStatusCode(long connectionId) {
            int index;
            SBWebDAVServer.TElSimpleWebDAVServerThread thread;
            int code = 0;
            // The loop runs index from 0 to ThreadCount-1: last is raised to ThreadCount and the
            // loop stops when index reaches it. With 3 threads, index takes 0, 1 and 2; with 0
            // threads the guard skips the loop entirely.
            int last = FDAVServer.ThreadCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    thread = FDAVServer[index] as SBWebDAVServer.TElSimpleWebDAVServerThread;
                    if (thread.ConnectionId == connectionId) {
                        code = thread.UserStatusCode;
                        break;
                    }
                    index++;
                } while (index != last);
            }
            return code;
        }
        /// <summary>
        /// Writes the code onto the sender's thread; senders that are not WebDAV server threads are
        /// ignored.
        /// </summary>
        protected internal void SetUserStatusCode(object sender, int code) {
            if (sender is SBWebDAVServer.TElSimpleWebDAVServerThread) {
                (sender as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode = code;
            }
        }
        /// <summary>
        /// Same search as FindUserStatusCode, but it writes the code to the first thread with the
        /// given id, and nothing changes if no thread matches. SetUserStatus and the HTTPStatusCode
        /// config key both use it.
        /// </summary>
        protected internal void SetUserStatusByConnection(long connectionId, int code) {
            int index;
            SBWebDAVServer.TElSimpleWebDAVServerThread thread;
            int last = FDAVServer.ThreadCount - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    thread = FDAVServer[index] as SBWebDAVServer.TElSimpleWebDAVServerThread;
                    if (thread.ConnectionId == connectionId) {
                        thread.UserStatusCode = code;
                        break;
                    }
                    index++;
                } while (index != last);
            }
        }
        /// <summary>
        /// Forwards an authentication attempt and lets the sink overwrite allow through its packed
        /// array; without a sink, allow goes back unchanged. Unlike most handlers, it does not
        /// reset the user status code first.
        /// </summary>
        protected internal virtual void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow) {
            bool[] packedAllow = ValueUtilities.PackBool(allow);
            if (EventSink != null) {
                (EventSink as IWebDavEvents).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, packedAllow);
            }
            allow = ValueUtilities.UnpackBool(packedAllow);
        }
        /// <summary>
        /// Lets the sink report quota figures through the packed available and used arrays; without
        /// a sink both keep the values the library passed in.
        /// </summary>
        protected internal virtual void HandleQueryQuota(object sender, long connectionId, string path, ref long available, ref long used) {
            WebDavHost self = this;
            if (EventSink != null) {
                // Zeroed before firing so that a code left by an earlier event on this connection
                // is not mistaken for one the sink sets now; most handlers below begin the same
                // way.
                self.SetUserStatusCode(sender, 0);
                long[] packedAvailable = ValueUtilities.PackLong(available);
                long[] packedUsed = ValueUtilities.PackLong(used);
                (EventSink as IWebDavEvents).FireQueryQuota(connectionId, path, packedAvailable, packedUsed);
                available = ValueUtilities.UnpackLong(packedAvailable);
                used = ValueUtilities.UnpackLong(packedUsed);
            }
        }
        /// <summary>
        /// First hook for each request: converts the method enum to its name and asks the sink
        /// whether to accept the request. On rejection the status is the user code if the sink set
        /// one, otherwise 405.
        /// </summary>
        protected internal void tsbsimpleWebDavBeforeRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Params, ref bool Accept, ref int StatusCode, ref string ReasonPhrase) {
            WebDavHost self = this;
            bool[] packedAccept;
            string method = null;
            if (EventSink != null) {
                self.SetUserStatusCode(Sender, 0);
                packedAccept = ValueUtilities.PackBool(Accept);
                // Methods not listed here leave method null; a custom method passes its raw name
                // from CustomMethod.
                switch (Params.Method) {
                case SBHTTPSCommon.TSBHTTPMethod.hmGet:
                    method = "GET";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmPost:
                    method = "POST";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmHead:
                    method = "HEAD";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmOptions:
                    method = "OPTIONS";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmDelete:
                    method = "DELETE";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmTrace:
                    method = "TRACE";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmPut:
                    method = "PUT";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmConnect:
                    method = "CONNECT";
                    break;
                case SBHTTPSCommon.TSBHTTPMethod.hmCustom:
                    method = Params.CustomMethod;
                    break;
                }
                (EventSink as IWebDavEvents).FireBeforeRequest(ConnectionId, method, Params.URL, packedAccept);
                Accept = ValueUtilities.UnpackBool(packedAccept);
                // Example: the sink clears accept and sets no code, so GetUserStatusCode returns 0
                // and the response is 405. If the sink had called SetUserStatus with 403,
                // StatusCode would be 403, but the reason phrase is still "Method Not Allowed".
                if (!Accept) {
                    int code = self.GetUserStatusCode(Sender);
                    if (code == 0) {
                        code = 405;
                    }
                    StatusCode = code;
                    ReasonPhrase = "Method Not Allowed";
                }
            }
        }
        /// <summary>
        /// Tells the sink that the response headers are ready; it receives only the connection id,
        /// not the Headers list.
        /// </summary>
        protected internal virtual void tsbsimpleWebDavPreparedHeadersEventCallback(object Sender, long ConnectionId, SBStringList.TElStringList Headers) {
            if (EventSink != null) {
                (EventSink as IWebDavEvents).FireHeadersPrepared(ConnectionId);
            }
        }
        /// <summary>
        /// The Before handlers share one shape: reset the user code, let the sink overwrite action
        /// through a one-element array, then copy it back. Without a sink, action keeps the
        /// library's value.
        /// </summary>
        protected internal void HandleBeforeCustomRequest(object sender, string path, string method, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeCustomRequest(self.GetConnectionId(sender), path, method, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// The operation handlers translate the library error code with ToStatusCodeLegacy before
        /// firing and translate the sink's reply back with ToNativeErrorCode. The sink therefore
        /// reads and writes codes in its own form only.
        /// </summary>
        protected internal void HandleCustomRequest(object sender, string path, string method, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireCustomRequest(self.GetConnectionId(sender), path, method, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// The After handlers give the sink a success value from IsSuccessStatus and then choose
        /// the final result. A non-zero user status code wins; otherwise ResolveStatus combines the
        /// sink's value with the original result.
        /// </summary>
        protected internal void HandleAfterCustomRequest(object sender, string path, string method, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterCustomRequest(self.GetConnectionId(sender), path, method, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                // Cleared after use so the code does not carry into the next event on this
                // connection.
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Start of the lock sequence: this Before step, then the lock callback, then
        /// HandleAfterLockResource.
        /// </summary>
        protected internal void HandleBeforeLockResource(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeLockObject(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Passes the lock request to the sink. Scope becomes a bool that is true only for an
        /// exclusive lock, and depth is converted by WebDavHelper.GetWebDAVDepth. The sink may
        /// replace Token through the packed string, and the result goes back to the library.
        /// </summary>
        protected internal void tsbWebDAVLockResourceEventCallback(object Sender, string Path, string Owner, SBWebDAVCommon.TSBWebDAVLockScope Scope, SBWebDAVCommon.TSBWebDAVDepth Depth, long Timeout, ref string Token) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(Sender, 0);
                string[] packedToken = ValueUtilities.PackString(Token);
                (EventSink as IWebDavEvents).FireLockObject(self.GetConnectionId(Sender), Path, Owner, Scope == SBWebDAVCommon.TSBWebDAVLockScope.wlsExclusive, WebDavHelper.GetWebDAVDepth(Depth), Timeout, packedToken);
                Token = ValueUtilities.UnpackString(packedToken);
            }
        }
        protected internal void HandleAfterLockResource(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterLockObject(self.GetConnectionId(sender), path, packedResult);
                // A code the sink set through SetUserStatus during FireAfterLockObject takes
                // precedence over the value it wrote into the packed result.
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Start of the lock refresh sequence, which follows the same Before, operation, After
        /// order as locking.
        /// </summary>
        protected internal void HandleBeforeRefreshLock(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeRefreshLock(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Refresh reports success as a bool rather than an error code, so no code translation
        /// happens here; without a sink, success stays as passed.
        /// </summary>
        protected internal void HandleRefreshLock(object sender, string path, string token, long timeout, ref bool success) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                bool[] packedSuccess = ValueUtilities.PackBool(success);
                (EventSink as IWebDavEvents).FireRefreshLock(self.GetConnectionId(sender), path, token, timeout, packedSuccess);
                success = ValueUtilities.UnpackBool(packedSuccess);
            }
        }
        protected internal void HandleAfterRefreshLock(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterRefreshLock(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Start of the unlock sequence, in the same three-step order.
        /// </summary>
        protected internal void HandleBeforeUnlockResource(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeUnlockObject(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Unlock also reports a bool. The token from the request goes to the sink unchanged, and
        /// whatever success value it writes is returned to the library.
        /// </summary>
        protected internal void HandleUnlockResource(object sender, string path, string token, ref bool success) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                bool[] packedSuccess = ValueUtilities.PackBool(success);
                (EventSink as IWebDavEvents).FireUnlockObject(self.GetConnectionId(sender), path, token, packedSuccess);
                success = ValueUtilities.UnpackBool(packedSuccess);
            }
        }
        protected internal void HandleAfterUnlockResource(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterUnlockObject(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Collection creation follows the Before, operation, After pattern; HandleCreateCollection
        /// translates the error code in both directions.
        /// </summary>
        protected internal void HandleBeforeCreateCollection(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeCreateCollection(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        protected internal void HandleCreateCollection(object sender, string path, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireCreateCollection(self.GetConnectionId(sender), path, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        protected internal void HandleAfterCreateCollection(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterCreateCollection(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Calendar creation follows the collection pattern but fires the calendar events.
        /// </summary>
        protected internal void HandleBeforeCreateCalendar(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeCreateCalendar(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Same two-way error code translation as for collections, applied to the calendar request.
        /// </summary>
        protected internal void HandleCreateCalendar(object sender, string path, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireCreateCalendar(self.GetConnectionId(sender), path, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        protected internal void HandleAfterCreateCalendar(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterCreateCalendar(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Rename passes both paths at every step; only the operation step also passes the
        /// overwrite flag.
        /// </summary>
        protected internal void HandleBeforeRenameResource(object sender, string oldPath, string newPath, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeRenameObject(self.GetConnectionId(sender), oldPath, newPath, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// The sink decides the rename outcome through the packed error code, which is translated
        /// back into the library's form.
        /// </summary>
        protected internal void HandleRenameResource(object sender, string oldPath, string newPath, bool overwrite, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireRenameObject(self.GetConnectionId(sender), oldPath, newPath, overwrite, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        protected internal void HandleAfterRenameResource(object sender, string oldPath, string newPath, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterRenameObject(self.GetConnectionId(sender), oldPath, newPath, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Start of the copy sequence; both paths reach the sink unchanged.
        /// </summary>
        protected internal void HandleBeforeCopyResource(object sender, string oldPath, string newPath, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeCopyObject(self.GetConnectionId(sender), oldPath, newPath, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Copy passes Overwrite and Depth, with Depth converted by WebDavHelper.GetWebDAVDepth in
        /// the same way as for locking.
        /// </summary>
        protected internal void tsbWebDAVCopyResourceEventCallback(object Sender, string OldName, string NewName, bool Overwrite, SBWebDAVCommon.TSBWebDAVDepth Depth, ref int ErrorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(Sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(ErrorCode));
                (EventSink as IWebDavEvents).FireCopyObject(self.GetConnectionId(Sender), OldName, NewName, Overwrite, WebDavHelper.GetWebDAVDepth(Depth), packedError);
                ErrorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        protected internal void HandleAfterCopyResource(object sender, string oldPath, string newPath, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterCopyObject(self.GetConnectionId(sender), oldPath, newPath, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Start of the removal sequence, in the same Before, operation, After order.
        /// </summary>
        protected internal void HandleBeforeRemoveResource(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeRemoveObject(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// The sink's reply becomes the library error code for the removal after translation.
        /// </summary>
        protected internal void HandleRemoveResource(object sender, string path, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireRemoveObject(self.GetConnectionId(sender), path, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        protected internal void HandleAfterRemoveResource(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterRemoveObject(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// path is by reference to match the library's delegate, but the sink gets it by value, so
        /// this handler never changes it.
        /// </summary>
        protected internal void HandleBeforeDownloadResource(object sender, ref string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeDownloadObject(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Opens a download at restartAt. The sink's reply, translated back, becomes the library
        /// error code; the data itself then arrives through HandleReadResource.
        /// </summary>
        protected internal void HandleDownloadResource(object sender, string path, long restartAt, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireDownloadObject(self.GetConnectionId(sender), path, restartAt, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// Pull model for download data: during FireReadObject the sink is expected to store the
        /// next chunk in Buffers for this connection, as SetClientBuffer does. The handler copies
        /// at most maxSize bytes of that chunk into the library buffer and removes the entry
        /// afterwards, even if the sink throws.
        /// </summary>
        protected internal void HandleReadResource(object sender, ref byte[] buffer, int maxSize, out int bytesRead, ref int errorCode) {
            WebDavHost self = this;
            // Set first so that the out parameter has a value on every path, including when there
            // is no sink.
            bytesRead = 0;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                try {
                    (EventSink as IWebDavEvents).FireReadObject(self.GetConnectionId(sender), maxSize, packedError);
                    byte[] data = Buffers.GetArray(self.GetConnectionId(sender), "");
                    byte[] dataCopy = data;
                    int length;
                    if (data != null) {
                        length = dataCopy.Length;
                    } else {
                        length = 0;
                    }
                    // Example: the sink stores 10000 bytes with maxSize 4096, so 4096 are copied
                    // and the other 5904 are discarded with the entry. If no array was stored, 0
                    // bytes are read.
                    bytesRead = Math.Min(length, maxSize);
                    SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, bytesRead);
                    errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
                } finally {
                    // Removing the entry in finally keeps one read's chunk from being returned
                    // again by the next read.
                    Buffers.RemoveEntries(self.GetConnectionId(sender), "");
                }
            }
        }
        /// <summary>
        /// Ends a download. Only the error code goes to the sink and back, and the buffer cache is
        /// not touched here.
        /// </summary>
        protected internal void HandleDownloadResourceCompleted(object sender, string path, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireDownloadObjectCompleted(self.GetConnectionId(sender), path, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// As with downloads, path is by reference only to match the library's delegate and is
        /// never changed here.
        /// </summary>
        protected internal void HandleBeforeUploadResource(object sender, ref string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeUploadObject(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// The sink receives mode as a bool that is true only when mode equals 2.
        /// </summary>
        protected internal void HandleUploadResource(object sender, string path, long restartAt, uint mode, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireUploadObject(self.GetConnectionId(sender), path, restartAt, mode == 2u, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// Push model for upload data: the received bytes are stored in Buffers before firing, so
        /// the sink can fetch them with GetClientBuffer during FireWriteObject. The entry is
        /// removed in finally, and a null buffer is stored with count 0.
        /// </summary>
        protected internal void HandleWriteResource(object sender, byte[] buffer, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                byte[] bufferCopy = buffer;
                int bufferLength;
                if (buffer != null) {
                    bufferLength = bufferCopy.Length;
                } else {
                    bufferLength = 0;
                }
                int count = bufferLength;
                Buffers.StoreArraySegment(self.GetConnectionId(sender), "", buffer, 0, count);
                try {
                    (EventSink as IWebDavEvents).FireWriteObject(self.GetConnectionId(sender), packedError);
                } finally {
                    Buffers.RemoveEntries(self.GetConnectionId(sender), "");
                }
                // This runs after the finally, so if the sink throws, errorCode is not updated and
                // the exception propagates.
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// Ends an upload with the same two-way error code translation as the other operation
        /// handlers.
        /// </summary>
        protected internal void HandleUploadResourceCompleted(object sender, string path, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireUploadObjectCompleted(self.GetConnectionId(sender), path, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// Browse is the sink's name for the library's read-properties phase, and this is its
        /// Before step.
        /// </summary>
        protected internal void HandleBeforeBrowse(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeBrowse(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// The sink returns every entry in one string in the packed list; the string is split on
        /// ListDelimiterValue and each piece is appended to Entries. Entries are added only when
        /// the sink's code is 1, but the code is translated back in every case.
        /// </summary>
        protected internal void tsbWebDAVListSubresourcesEventCallback(object Sender, string Path, bool Recursive, SBStringList.TElStringList Entries, ref int ErrorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(Sender, 0);
                int index;
                string joined;
                string[] items;
                int result;
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(ErrorCode));
                string[] packedList = ValueUtilities.PackString("");
                (EventSink as IWebDavEvents).FireListSubObjects(self.GetConnectionId(Sender), Path, Recursive, packedList, packedError);
                result = ValueUtilities.UnpackInt(packedError);
                // Example: result 1 with "a\r\nb" under the default delimiter adds "a" and "b" to
                // Entries; any other result leaves Entries untouched.
                if (result == 1) {
                    joined = ValueUtilities.UnpackString(packedList);
                    items = ValueUtilities.SplitByString(joined, ListDelimiterValue, true);
                    if (items != null) {
                        for (index = 0; index < items.Length; index++) {
                            Entries.Add(items[index]);
                        }
                    }
                }
                ErrorCode = StreamUtils.ToNativeErrorCode(result);
            }
        }
        /// <summary>
        /// Uses the same joined-string format as the subresource list, but there is no error code
        /// here, so the split always happens.
        /// </summary>
        protected internal void tsbWebDAVListPropertiesEventCallback(object Sender, string Path, SBStringList.TElStringList Properties) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(Sender, 0);
                int index;
                string[] items;
                string[] packedList = ValueUtilities.PackString("");
                (EventSink as IWebDavEvents).FireListAttributes(self.GetConnectionId(Sender), Path, packedList);
                items = ValueUtilities.SplitByString(ValueUtilities.UnpackString(packedList), ListDelimiterValue, true);
                if (items != null) {
                    for (index = 0; index < items.Length; index++) {
                        Properties.Add(items[index]);
                    }
                }
            }
        }
        /// <summary>
        /// The sink starts from an empty value, not the incoming one, and value is overwritten with
        /// whatever it returns, which is empty if it set nothing.
        /// </summary>
        protected internal void HandleReadProperty(object sender, string path, string nsUri, string name, ref string value, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                string[] packedValue = ValueUtilities.PackString("");
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireReadAttribute(self.GetConnectionId(sender), path, nsUri, name, packedValue, packedError);
                value = ValueUtilities.UnpackString(packedValue);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// Closes the browse phase and resolves the final status the same way as the other After
        /// handlers.
        /// </summary>
        protected internal void HandleAfterBrowse(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterBrowse(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Write-properties phase: this Before step, then HandleSetAttribute for each write from
        /// the library, then HandleAfterSetAttributes. Property removals go through
        /// HandleClearAttribute.
        /// </summary>
        protected internal void HandleBeforeSetAttributes(object sender, string path, ref int action) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedAction = ValueUtilities.PackInt(action);
                (EventSink as IWebDavEvents).FireBeforeSetAttributes(self.GetConnectionId(sender), path, packedAction);
                action = ValueUtilities.UnpackInt(packedAction);
            }
        }
        /// <summary>
        /// Property value, namespace and name pass to the sink as given; only the error code comes
        /// back.
        /// </summary>
        protected internal void HandleSetAttribute(object sender, string path, string nsUri, string name, string value, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireSetAttribute(self.GetConnectionId(sender), path, nsUri, name, value, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        /// <summary>
        /// Removal of a single property; the sink answers only through the translated error code.
        /// </summary>
        protected internal void HandleClearAttribute(object sender, string path, string nsUri, string name, ref int errorCode) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedError = ValueUtilities.PackInt(StreamUtils.ToStatusCodeLegacy(errorCode));
                (EventSink as IWebDavEvents).FireClearAttribute(self.GetConnectionId(sender), path, nsUri, name, packedError);
                errorCode = StreamUtils.ToNativeErrorCode(ValueUtilities.UnpackInt(packedError));
            }
        }
        protected internal void HandleAfterSetAttributes(object sender, string path, ref int result) {
            WebDavHost self = this;
            if (EventSink != null) {
                self.SetUserStatusCode(sender, 0);
                int[] packedResult = ValueUtilities.PackInt(StreamUtils.IsSuccessStatus(result));
                (EventSink as IWebDavEvents).FireAfterSetAttributes(self.GetConnectionId(sender), path, packedResult);
                int userCode = self.GetUserStatusCode(sender);
                if (userCode != 0) {
                    result = userCode;
                } else {
                    result = StreamUtils.ResolveStatus(ValueUtilities.UnpackInt(packedResult), result);
                }
                self.SetUserStatusCode(sender, 0);
            }
        }
        /// <summary>
        /// Final say on the response status. It runs whether or not a sink is attached and replaces
        /// StatusCode only when a user code is set on the sender's thread.
        /// </summary>
        protected internal void tsbWebDAVStatusCodeEventCallback(object Sender, ref int StatusCode, SBHTTPSServer.TElHTTPServerRequestParams ReqParams, SBHTTPSServer.TElHTTPServerResponseParams RespParams) {
            WebDavHost self = this;
            int userCode = self.GetUserStatusCode(Sender);
            if (userCode != 0) {
                StatusCode = userCode;
            }
        }
        public UserCollection GetUsers() {
            UserCollection users = UserSource;
            return users;
        }
        /// <summary>
        /// Passing the current UserSource does nothing. A non-null collection is copied into
        /// UserList, which then becomes UserSource. Null empties UserList and makes GetUsers return
        /// null.
        /// </summary>
        public void SetUsers(UserCollection users) {
            if (users != UserSource) {
                if (StreamUtils.IsNotNull(users)) {
                    UserList.CopyFrom((ObjectCollection)users);
                    UserSource = UserList;
                } else {
                    UserList.Clear();
                    UserSource = null;
                }
            }
        }
        /// <summary>
        /// The document root, metadata root, realm and digest expiry below are read from and
        /// written to FDAVServer directly, with no copy kept in this host.
        /// </summary>
        public string GetDocumentRoot() {
            string root = FDAVServer.DocumentRoot;
            return root;
        }
        public void SetDocumentRoot(string root) {
            FDAVServer.DocumentRoot = root;
        }
        public string GetMetadataRoot() {
            string root = FDAVServer.MetadataRoot;
            return root;
        }
        public void SetMetadataRoot(string root) {
            FDAVServer.MetadataRoot = root;
        }
        public string GetAuthRealm() {
            string realm = FDAVServer.AuthRealm;
            return realm;
        }
        public void SetAuthRealm(string realm) {
            FDAVServer.AuthRealm = realm;
        }
        public int GetAuthDigestExpire() {
            int expire = FDAVServer.AuthDigestExpire;
            return expire;
        }
        public void SetAuthDigestExpire(int expire) {
            FDAVServer.AuthDigestExpire = expire;
        }
        /// <summary>
        /// Packs the two authentication switches into bits: 1 for basic and 2 for digest. Both on
        /// gives 3; neither gives 0.
        /// </summary>
        public int GetAuthMethods() {
            int methods = 0;
            if (FDAVServer.AuthBasic) {
                methods |= 1;
            }
            if (FDAVServer.AuthDigest) {
                methods |= 2;
            }
            return methods;
        }
        /// <summary>
        /// Each bit is read on its own and other bits are ignored. Example: 2 turns basic off and
        /// digest on, and 7 turns both on.
        /// </summary>
        public void SetAuthMethods(int methods) {
            FDAVServer.AuthBasic = (methods & 1) == 1;
            FDAVServer.AuthDigest = (methods & 2) == 2;
        }
        /// <summary>
        /// The server keeps the flush timeout in milliseconds, and integer division truncates, so
        /// 2500 ms reads back as 2.
        /// </summary>
        public int GetMetadataFlushSeconds() {
            int seconds = FDAVServer.MetadataFlushTimeout / 1000;
            return seconds;
        }
        /// <summary>
        /// Example: 30 seconds sets 30000 ms. Values above 2147483 overflow the int product.
        /// </summary>
        public void SetMetadataFlushSeconds(int seconds) {
            FDAVServer.MetadataFlushTimeout = seconds * 1000;
        }
        public WebDavEntryData GetFileEntry() {
            WebDavEntryData entry = FileEntry;
            return entry;
        }
        /// <summary>
        /// Disposes the current entry first, then stores a new object that copies the argument, so
        /// FileEntry never refers to the caller's instance. Null leaves FileEntry null.
        /// </summary>
        public void SetFileEntry(WebDavEntryData entry) {
            object current = FileEntry;
            ValueUtilities.DisposeAndNull(ref current);
            FileEntry = (WebDavEntryData)current;
            if (StreamUtils.IsNotNull(entry)) {
                FileEntry = new WebDavEntryData();
                FileEntry.CopyFrom(entry);
            }
        }
        protected internal override string GetConfig(string key) {
            string value = base.GetConfig(key);
            return value;
        }
        /// <summary>
        /// Handles the HTTPStatusCode key, which sets the user status code on one connection, and
        /// hands other keys to the base. When SplitBracketSuffix does not yield exactly two parts,
        /// the method returns without passing the key on.
        /// </summary>
        protected internal override void SetConfig(string key, string value) {
            WebDavHost self = this;
            string name;
            long connectionId;
            string[] parts = ValueUtilities.SplitBracketSuffix(key);
            string[] partsCopy = parts;
            int partCount;
            if (parts != null) {
                partCount = partsCopy.Length;
            } else {
                partCount = 0;
            }
            if (partCount != 2) {
                return;
            }
            string suffix = parts[1];
            int suffixLength;
            if (suffix != null) {
                suffixLength = suffix.Length;
            } else {
                suffixLength = 0;
            }
            // A non-empty suffix is read as the connection id, with -1 if it does not parse; an
            // empty suffix also gives -1.
            if (suffixLength > 0) {
                name = parts[0];
                connectionId = SBStrUtils.__Global.StrToInt64Def(parts[1], -1L);
            } else {
                name = parts[0];
                connectionId = -1L;
            }
            if (ValueUtilities.EqualsIgnoreCase(name, "HTTPStatusCode")) {
                // The descriptor's converter parses the value, falling back to 0 if it does not
                // parse, and 0 is the value that means no user code.
                self.SetUserStatusByConnection(connectionId, GetConverter().ParseIntValueOr(value, 0));
            } else {
                base.SetConfig(key, value);
            }
        }
        /// <summary>
        /// Clears the base state first, then resets this host's caches and event subscriptions.
        /// </summary>
        protected internal override void ClearState() {
            WebDavHost self = this;
            base.ClearState();
            self.ResetState();
        }
        /// <summary>
        /// The collections are created before ResetState, because ResetState clears them.
        /// </summary>
        public WebDavHost(object owner, object context) : base(owner, context) {
            WebDavHost self = this;
            UserList = new UserCollection();
            UserSource = UserList;
            FileTable = new BufferCache();
            Buffers = new ArrayCache();
            self.ResetState();
        }
        /// <summary>
        /// Disposes the three owned collections and sets their fields to null, then lets the base
        /// dispose last.
        /// </summary>
        public override void DisposeManaged() {
            object disposable = UserList;
            ValueUtilities.DisposeAndNull(ref disposable);
            UserList = (UserCollection)disposable;
            disposable = Buffers;
            ValueUtilities.DisposeAndNull(ref disposable);
            Buffers = (ArrayCache)disposable;
            disposable = FileTable;
            ValueUtilities.DisposeAndNull(ref disposable);
            FileTable = (BufferCache)disposable;
            base.DisposeManaged();
        }
        /// <summary>
        /// Static entry points that open or close through the shared descriptor.
        /// </summary>
        public static void StartInstance() {
            StartDescriptor(WebDavHost.HostDescriptor.Instance79);
        }
        public static void StopInstance() {
            StopDescriptor(WebDavHost.HostDescriptor.Instance79);
        }
        /// <summary>
        /// Rebuilds the server's user list from UserList on every start: the uniqueness setting is
        /// copied first, then the list is cleared, then each user's native object is added in
        /// order. The intercept is raised before base.Start, with the users already loaded.
        /// </summary>
        public override void Start() {
            WebDavHost self = this;
            FDAVServer.Users.UniqueUsernames = UserList.UniqueUsernames;
            FDAVServer.Users.Clear();
            int index;
            // Same counting pattern as the thread search: index runs from 0 to Count-1, and an
            // empty UserList adds no users.
            int last = UserList.Count - 1;
            index = 0;
            if (index <= last) {
                last++;
                do {
                    FDAVServer.Users.AddUniversalUser(UserList.GetUser(index).NativeUser);
                    index++;
                } while (index != last);
            }
            self.RaiseIntercept(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", FServer);
            base.Start();
        }
        /// <summary>
        /// The intercept fires first and pending metadata is flushed before base.Stop runs.
        /// </summary>
        public override void Stop() {
            WebDavHost self = this;
            self.RaiseIntercept(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", FServer);
            FDAVServer.FlushMetadata();
            base.Stop();
        }
        /// <summary>
        /// Returns whatever is stored under the connection id; during HandleWriteResource that is
        /// the uploaded chunk.
        /// </summary>
        [MethodInfoAttribute("GetClientBuffer")]
        public byte[] GetClientBuffer(long connectionId) {
            byte[] buffer = Buffers.GetArray(connectionId, "");
            return buffer;
        }
        /// <summary>
        /// The request and response helpers share one shape: they raise the not-active error code
        /// when the server is inactive, then call FDAVServer and rethrow any failure with a fixed
        /// message.
        /// </summary>
        public void ReadRequestStream(long connectionId, string name, System.IO.Stream output) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try {
                System.IO.Stream requestStream = FDAVServer.GetRequestStream(connectionId);
                StreamUtils.SaveStreamData(requestStream, ValueUtilities.Empty(), output, ValueUtilities.Empty());
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the request data");
            }
        }
        public byte[] ReadRequestBytes(long connectionId, string name) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            byte[] data = default;
            try {
                data = FDAVServer.GetRequestBytes(connectionId);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the request data");
            }
            return data;
        }
        public string ReadRequestString(long connectionId, string name) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            string data = default;
            try {
                data = FDAVServer.GetRequestString(connectionId);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the request data");
            }
            return data;
        }
        public string ReadRequestHeader(long connectionId, string headerName) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            string header = default;
            try {
                header = FDAVServer.GetRequestHeader(connectionId, headerName);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the request data");
            }
            return header;
        }
        public string GetRequestUsername(long connectionId) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            string username = default;
            try {
                username = FDAVServer.GetRequestUsername(connectionId);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the request data");
            }
            return username;
        }
        public string GetResponseHeader(long connectionId, string headerName) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            string header = default;
            try {
                header = FDAVServer.GetResponseHeader(connectionId, headerName);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the response data");
            }
            return header;
        }
        public bool SetResponseHeader(long connectionId, string headerName, string headerValue) {
            bool success = false;
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try {
                success = FDAVServer.SetResponseHeader(connectionId, headerName, headerValue);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to read the response data");
            }
            return success;
        }
        public void SetResponseString(long connectionId, string content, string contentType, string encoding) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try {
                FDAVServer.SetResponseString(connectionId, content, contentType, encoding);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to write the response data");
            }
        }
        public void SetResponseFile(long connectionId, string fileName, string contentType, string encoding) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try {
                FDAVServer.SetResponseFile(connectionId, fileName, contentType, encoding);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to write the response data");
            }
        }
        public void SetResponseBytes(long connectionId, byte[] content, string contentType, string encoding) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try {
                FDAVServer.SetResponseBytes(connectionId, content, contentType, encoding);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to write the response data");
            }
        }
        public void SetResponseStream(long connectionId, System.IO.Stream content, bool closeStream, string contentType, string encoding) {
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            try {
                FDAVServer.SetResponseStream(connectionId, content, closeStream, contentType, encoding);
            } catch (System.Exception ex) {
                StreamUtils.ThrowWithMessage(ex, "Failed to write the response data");
            }
        }
        /// <summary>
        /// Lets the sink choose the HTTP status for a connection. It requires an active server and
        /// changes nothing if no thread has that id.
        /// </summary>
        public void SetUserStatus(long connectionId, int code) {
            WebDavHost self = this;
            if (!FDAVServer.Active) {
                ValueUtilities.ThrowWithCode(1048579, "The server is not active");
            }
            self.SetUserStatusByConnection(connectionId, code);
        }
        /// <summary>
        /// Runs one request passed in directly, under a connection id that must not belong to a
        /// live thread; the id is cast to int for that check. Null or empty input is refused with
        /// the same error code.
        /// </summary>
        public byte[] ProcessGenericRequestBytes(long connectionId, byte[] request) {
            if (FDAVServer.GetClientThreadByID((int)connectionId) != null) {
                ValueUtilities.ThrowWithCode(1048577, "Connection with the specified ID already exists");
            }
            byte[] requestCopy = request;
            int requestLength;
            if (request != null) {
                requestLength = requestCopy.Length;
            } else {
                requestLength = 0;
            }
            if (requestLength == 0) {
                ValueUtilities.ThrowWithCode(1048577, "No input data");
            }
            byte[] response = FDAVServer.ProcessGenericRequest(connectionId, request);
            return response;
        }
        /// <summary>
        /// Stream form of the generic request: the headers must be non-empty, and both bodies go to
        /// the server as given.
        /// </summary>
        public void ProcessGenericRequestStreams(long connectionId, string headers, System.IO.Stream requestBody, System.IO.Stream responseBody) {
            if (FDAVServer.GetClientThreadByID((int)connectionId) != null) {
                ValueUtilities.ThrowWithCode(1048577, "Connection with the specified ID already exists");
            }
            if (ValueUtilities.IsNullOrEmptyString(headers)) {
                ValueUtilities.ThrowWithCode(1048577, "No request headers provided");
            }
            FDAVServer.ProcessGenericRequest(connectionId, headers, requestBody, responseBody);
        }
        /// <summary>
        /// Called by the sink during FireReadObject to supply the next download chunk;
        /// HandleReadResource takes it and removes it.
        /// </summary>
        [MethodInfoAttribute("SetClientBuffer")]
        public void SetClientBuffer(long connectionId, byte[] buffer) {
            Buffers.StoreArray(connectionId, "", buffer);
        }
        /// <summary>
        /// Stores whatever FileEntry currently holds under the connection id.
        /// </summary>
        [MethodInfoAttribute("SetClientFileEntry")]
        public void SetClientFileEntry(long connectionId) {
            FileTable.Store(connectionId, FileEntry);
        }
        /// <summary>
        /// Property form of GetUsers and SetUsers, with the same copy and null rules.
        /// </summary>
        public UserCollection Users {
            get {
                WebDavHost self = this;
                return self.GetUsers();
            }
            set {
                WebDavHost self = this;
                self.SetUsers(value);
            }
        }
        /// <summary>
        /// Every host returns the same singleton descriptor as its value converter, and SetConfig
        /// uses it to parse status codes.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() {
            return WebDavHost.HostDescriptor.Instance79;
        }
        /// <summary>
        /// Opening and closing both go through the TLS base factory's Instance37.
        /// </summary>
        public static void StartDescriptor(ComponentBase.ValueConverter descriptor) {
            TlsServerHost.TlsServerFactory.Instance37.Open2();
        }
        public static void StopDescriptor(ComponentBase.ValueConverter descriptor) {
            TlsServerHost.TlsServerFactory.Instance37.Close2();
        }
        /// <summary>
        /// Factory for WebDavHost that creates instances and reports the component type. Instance79
        /// is its one shared instance, built in the static constructor.
        /// </summary>
        public class HostDescriptor : TlsServerHost.TlsServerFactory {
            public static readonly WebDavHost.HostDescriptor Instance79;
            protected internal HostDescriptor() {
            }
            static HostDescriptor() {
                Instance79 = new WebDavHost.HostDescriptor();
            }
            public override System.Type GetComponentType() {
                return typeof(WebDavHost);
            }
            public override object CreateComponent(object owner, object context) {
                return new WebDavHost(owner, context);
            }
            /// <summary>
            /// Open2 and Close2 route to the host's StartDescriptor and StopDescriptor.
            /// </summary>
            public override void Open2() {
                WebDavHost.StartDescriptor(this);
            }
            public override void Close2() {
                WebDavHost.StopDescriptor(this);
            }
        }
    }
}
