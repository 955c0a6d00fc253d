/*
 * Connects a SecureBlackbox simple WebDAV server to a DIa listener held in fad. dC creates the
 * server and keeps a typed reference in webDavServer; ResetState then subscribes every server
 * event to a Handle method, so dC must have run before ResetState. Each handler does nothing when
 * fad is null; otherwise it calls the matching Fire method, passing each ref value in a
 * one-element array and copying the element back. The class shares per-connection state with the
 * listener: byte buffers in clientBuffers (set through H and read through Q), per-thread status
 * codes (set through M), and file entries (set through t). ds copies the user list into the server
 * before start, and dM flushes metadata before stop; DIX and DIg only hold or declare data.
 */
using System;

namespace taltalin {
  public class DIf : DDW
  {
    protected SBWebDAVServer.TElSimpleWebDAVServer webDavServer;
    /// <summary>
    /// The list this object owns; it is cleared, filled through f and disposed in ys, and ds copies
    /// it into the server's user store.
    /// </summary>
    protected Dap userList;
    /// <summary>
    /// Points at userList, or is null after f(null); av returns this reference, not a copy.
    /// </summary>
    protected Dap users;
    /// <summary>
    /// Null until Y is given a non-null entry; t hands the current value to fileEntries for one
    /// connection.
    /// </summary>
    protected DaT defaultEntry;
    /// <summary>
    /// Per-connection byte slots: H and Q use the k9.aq slot, which HandleReadResource also reads,
    /// and HandleWriteResource fills the k9.ar slot.
    /// </summary>
    protected ll clientBuffers = null;
    protected DII fileEntries = null;

    /// <summary>
    /// The three collections are created before ResetState because it calls Clear, L and V on them,
    /// so reordering these lines would dereference null fields.
    /// </summary>
    public DIf(object owner, object context) : base(owner, context) {
      userList = new Dap();
      users = userList;
      fileEntries = new DII();
      clientBuffers = new ll();
      ResetState();
    }
    
    /// <summary>
    /// Runs from the constructor and again from yk, and must run after dC because it ends by
    /// subscribing to events on webDavServer.
    /// </summary>
    private void ResetState() {
      userList.Clear();
      fileEntries.L();
      clientBuffers.V();
      // This separator is passed to pW.I in HandleListSubresources and HandleListProperties to
      // break the listener's single string into names.
      etw = "\r\n";
      AttachEventHandlers();
    }

    /// <summary>
    /// Builds the concrete WebDAV server but returns it as its SSL base type; the typed copy in
    /// webDavServer is what every other method uses. DeleteWithProperties is switched on before
    /// anything else touches the server.
    /// </summary>
    protected override SBSSLServer.TElSimpleSSLServer dC() {
      SBSSLServer.TElSimpleSSLServer sslServer = new SBWebDAVServer.TElSimpleWebDAVServer();
      webDavServer = (object)sslServer as SBWebDAVServer.TElSimpleWebDAVServer;
      webDavServer.DeleteWithProperties = true;
      return sslServer;
    }

    /// <summary>
    /// Only a DIa component is stored; any other component leaves fad as it was, and every handler
    /// checks fad for null before firing.
    /// </summary>
    protected override void rI(object component, object context) {
      if (component is DIa) fad = (DIa)component;
    }
    
    /// <summary>
    /// Each Handle method is bound to exactly one server event. Calling this again adds a second
    /// subscription to each event, so it should run only where ResetState runs.
    /// </summary>
    protected virtual void AttachEventHandlers() {
      webDavServer.OnQueryQuota += new SBWebDAVServer.TSBSimpleWebDAVQueryQuotaEvent(HandleQueryQuota);
      webDavServer.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
      webDavServer.OnBeforeRequest += new SBWebDAVServer.TSBSimpleWebDAVBeforeRequestEvent(this.HandleBeforeRequest);
      webDavServer.OnPreparedHeaders += new SBWebDAVServer.TSBSimpleWebDAVPreparedHeadersEvent(this.HandlePreparedHeaders);
      webDavServer.OnBeforeCustomRequest += new SBWebDAVServer.TSBWebDAVBeforeCustomRequestEvent(this.HandleBeforeCustomRequest);
      webDavServer.OnCustomRequest += new SBWebDAVServer.TSBWebDAVCustomRequestEvent(this.HandleCustomRequest);
      webDavServer.OnAfterCustomRequest += new SBWebDAVServer.TSBWebDAVAfterCustomRequestEvent(this.HandleAfterCustomRequest);
      webDavServer.OnBeforeLockResource += new SBWebDAVServer.TSBWebDAVBeforeLockResourceEvent(this.HandleBeforeLockResource);
      webDavServer.OnLockResource += new SBWebDAVServer.TSBWebDAVLockResourceEvent(this.HandleLockResource);
      webDavServer.OnAfterLockResource += new SBWebDAVServer.TSBWebDAVAfterLockResourceEvent(this.HandleAfterLockResource);
      webDavServer.OnBeforeRefreshLock += new SBWebDAVServer.TSBWebDAVBeforeRefreshLockEvent(this.HandleBeforeRefreshLock);
      webDavServer.OnRefreshLock += new SBWebDAVServer.TSBWebDAVRefreshLockEvent(this.HandleRefreshLock);
      webDavServer.OnAfterRefreshLock += new SBWebDAVServer.TSBWebDAVAfterRefreshLockEvent(this.HandleAfterRefreshLock);
      webDavServer.OnBeforeUnlockResource += new SBWebDAVServer.TSBWebDAVBeforeUnlockResourceEvent(this.HandleBeforeUnlockResource);
      webDavServer.OnUnlockResource += new SBWebDAVServer.TSBWebDAVUnlockResourceEvent(this.HandleUnlockResource);
      webDavServer.OnAfterUnlockResource += new SBWebDAVServer.TSBWebDAVAfterUnlockResourceEvent(this.HandleAfterUnlockResource);
      webDavServer.OnBeforeCreateCollection += new SBWebDAVServer.TSBWebDAVBeforeCreateCollectionEvent(this.HandleBeforeCreateCollection);
      webDavServer.OnCreateCollection += new SBWebDAVServer.TSBWebDAVCreateCollectionEvent(this.HandleCreateCollection);
      webDavServer.OnAfterCreateCollection += new SBWebDAVServer.TSBWebDAVAfterCreateCollectionEvent(this.HandleAfterCreateCollection);
      webDavServer.OnBeforeCreateCalendar += new SBWebDAVServer.TSBWebDAVBeforeCreateCalendarEvent(this.HandleBeforeCreateCalendar);
      webDavServer.OnCreateCalendar += new SBWebDAVServer.TSBWebDAVCreateCalendarEvent(this.HandleCreateCalendar);
      webDavServer.OnAfterCreateCalendar += new SBWebDAVServer.TSBWebDAVAfterCreateCalendarEvent(this.HandleAfterCreateCalendar);
      webDavServer.OnBeforeRenameResource += new SBWebDAVServer.TSBWebDAVBeforeRenameResourceEvent(this.HandleBeforeRenameResource);
      webDavServer.OnRenameResource += new SBWebDAVServer.TSBWebDAVRenameResourceEvent(this.HandleRenameResource);
      webDavServer.OnAfterRenameResource += new SBWebDAVServer.TSBWebDAVAfterRenameResourceEvent(this.HandleAfterRenameResource);
      webDavServer.OnBeforeCopyResource += new SBWebDAVServer.TSBWebDAVBeforeCopyResourceEvent(this.HandleBeforeCopyResource);
      webDavServer.OnCopyResource += new SBWebDAVServer.TSBWebDAVCopyResourceEvent(this.HandleCopyResource);
      webDavServer.OnAfterCopyResource += new SBWebDAVServer.TSBWebDAVAfterCopyResourceEvent(this.HandleAfterCopyResource);
      webDavServer.OnBeforeRemoveResource += new SBWebDAVServer.TSBWebDAVBeforeRemoveResourceEvent(this.HandleBeforeRemoveResource);
      webDavServer.OnRemoveResource += new SBWebDAVServer.TSBWebDAVRemoveResourceEvent(this.HandleRemoveResource);
      webDavServer.OnAfterRemoveResource += new SBWebDAVServer.TSBWebDAVAfterRemoveResourceEvent(this.HandleAfterRemoveResource);
      webDavServer.OnBeforeDownloadResource += new SBWebDAVServer.TSBWebDAVBeforeDownloadResourceEvent(this.HandleBeforeDownloadResource);
      webDavServer.OnDownloadResource += new SBWebDAVServer.TSBWebDAVDownloadResourceEvent(this.HandleDownloadResource);
      webDavServer.OnReadResource += new SBWebDAVServer.TSBWebDAVReadResourceEvent(this.HandleReadResource);
      webDavServer.OnDownloadResourceCompleted += new SBWebDAVServer.TSBWebDAVDownloadResourceCompletedEvent(this.HandleDownloadResourceCompleted);
      webDavServer.OnBeforeUploadResource += new SBWebDAVServer.TSBWebDAVBeforeUploadResourceEvent(this.HandleBeforeUploadResource);
      webDavServer.OnUploadResource += new SBWebDAVServer.TSBWebDAVUploadResourceEvent(this.HandleUploadResource);
      webDavServer.OnWriteResource += new SBWebDAVServer.TSBWebDAVWriteResourceEvent(this.HandleWriteResource);
      webDavServer.OnUploadResourceCompleted += new SBWebDAVServer.TSBWebDAVUploadResourceCompletedEvent(this.HandleUploadResourceCompleted);
      webDavServer.OnListSubresources += new SBWebDAVServer.TSBWebDAVListSubresourcesEvent(this.HandleListSubresources);
      webDavServer.OnListProperties += new SBWebDAVServer.TSBWebDAVListPropertiesEvent(this.HandleListProperties);
      webDavServer.OnBeforeWriteProperties += new SBWebDAVServer.TSBWebDAVBeforeWritePropertiesEvent(this.HandleBeforeWriteProperties);
      webDavServer.OnWriteProperty += new SBWebDAVServer.TSBWebDAVWritePropertyEvent(this.HandleWriteProperty);
      webDavServer.OnAfterWriteProperties += new SBWebDAVServer.TSBWebDAVAfterWritePropertiesEvent(this.HandleAfterWriteProperties);
      webDavServer.OnBeforeReadProperties += new SBWebDAVServer.TSBWebDAVBeforeReadPropertiesEvent(this.HandleBeforeReadProperties);
      webDavServer.OnReadProperty += new SBWebDAVServer.TSBWebDAVReadPropertyEvent(this.HandleReadProperty);
      webDavServer.OnAfterReadProperties += new SBWebDAVServer.TSBWebDAVAfterReadPropertiesEvent(this.HandleAfterReadProperties);
      webDavServer.OnRemoveProperty += new SBWebDAVServer.TSBWebDAVRemovePropertyEvent(this.HandleRemoveProperty);
    }
    
    /// <summary>
    /// Reads the status a listener left on the connection's thread; a sender that is not a WebDAV
    /// server thread gives 0, which the After handlers treat as no override.
    /// </summary>
    protected int GetUserStatusCode(object sender) {
      if (sender is SBWebDAVServer.TElSimpleWebDAVServerThread) return (sender as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode; else return 0;
    }
    
    /// <summary>
    /// Does nothing when sender is not a WebDAV server thread, so the After handlers' reset has no
    /// effect in that case.
    /// </summary>
    protected void SetUserStatusCode(object sender, int statusCode) {
      if (sender is SBWebDAVServer.TElSimpleWebDAVServerThread) (sender as SBWebDAVServer.TElSimpleWebDAVServerThread).UserStatusCode = statusCode;
    }
    
    /// <summary>
    /// Scans the server's threads in index order and sets the status on the first one whose
    /// ConnectionId matches; if none matches, nothing changes. M calls this for the
    /// "HTTPStatusCode" setting.
    /// </summary>
    protected void SetConnectionStatusCode(long connectionId, int statusCode) {
      int last = webDavServer.ThreadCount - 1;
      for (int index = 0; index <= last; index++) {
        SBWebDAVServer.TElSimpleWebDAVServerThread thread = (object)webDavServer[index] as SBWebDAVServer.TElSimpleWebDAVServerThread;
        if (thread.ConnectionId == connectionId) {
          thread.UserStatusCode = statusCode;
          break;
        }
      }
    }
    
    /// <summary>
    /// The listener sees the server's current allow value in allowed[0] and may change it. When fad
    /// is null the array is still built and the value is returned unchanged.
    /// </summary>
    protected virtual void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string userName, string password, ref bool allow) {
      bool[] allowed = new Boolean[]{allow};
      if (fad != null) ((object)fad as DIa).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, userName, password, allowed);
      allow = allowed[0];
    }
    
    /// <summary>
    /// Quota and usage go to the listener in separate one-element arrays and come back through the
    /// ref parameters; with no listener the server's values stay as they are.
    /// </summary>
    protected virtual void HandleQueryQuota(object sender, long connectionId, string userName, ref long quota, ref long used) {
      if (fad != null) {
        long[] quotas = new Int64[]{quota};
        long[] usages = new Int64[]{used};
        ((object)fad as DIa).FireQueryQuota(connectionId, userName, quotas, usages);
        quota = quotas[0];
        used = usages[0];
      }
    }
    
    /// <summary>
    /// The method enum is turned into a name: values 0 to 7 map to the fixed names below, 8 takes
    /// the request's CustomMethod, and any other value leaves methodName null. If the listener
    /// clears accepted[0], the reply becomes 405 "Method Not Allowed"; an accepted request keeps
    /// the status values the server passed in.
    /// </summary>
    protected void HandleBeforeRequest(object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, ref bool accept, ref int statusCode, ref string statusText) {
      string methodName = null;
      if (fad != null) {
        bool[] accepted = new Boolean[]{accept};
        switch ((int)requestParams.Method) {
          case 0: 
            methodName = "GET";
            break;
          
          case 1: 
            methodName = "POST";
            break;
          
          case 2: 
            methodName = "HEAD";
            break;
          
          case 3: 
            methodName = "OPTIONS";
            break;
          
          case 4: 
            methodName = "DELETE";
            break;
          
          case 5: 
            methodName = "TRACE";
            break;
          
          case 6: 
            methodName = "PUT";
            break;
          
          case 7: 
            methodName = "CONNECT";
            break;
          
          case 8: 
            methodName = requestParams.CustomMethod;
            break;
          
        }
        ((object)fad as DIa).FireBeforeRequest(connectionId, methodName, requestParams.URL, accepted);
        accept = accepted[0];
        if (!accept) {
          statusCode = 405;
          statusText = "Method Not Allowed";
        }
      }
    }
    
    protected virtual void HandlePreparedHeaders(object sender, long connectionId, SBStringList.TElStringList headers) {
      if (fad != null) ((object)fad as DIa).FireHeadersPrepared(connectionId);
    }
    
    /// <summary>
    /// Before handlers follow one pattern: the server's action goes to the listener in a
    /// one-element array and the listener's choice is written back. With no listener, action is
    /// untouched.
    /// </summary>
    protected void HandleBeforeCustomRequest(object sender, string url, string method, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeCustomRequest(u(sender), url, method, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// Main operation handlers pass result through lm.lw before the Fire call and assign lm.lG of
    /// the listener's value back. Without a listener the server's result stands.
    /// </summary>
    protected void HandleCustomRequest(object sender, string url, string method, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireCustomRequest(u(sender), url, method, results);
        result = lm.lG(results[0]);
      }
    }
    
    /// <summary>
    /// After handlers first set the thread's status to 0, then fire. If the listener sets a
    /// non-zero status on this connection during the event (through the "HTTPStatusCode" setting in
    /// M), that status becomes the result. Otherwise the result is lm.u of the listener's value and
    /// the original result. For example, a listener that sets status 403 makes result 403
    /// regardless of results[0].
    /// </summary>
    protected void HandleAfterCustomRequest(object sender, string url, string method, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterCustomRequest(u(sender), url, method, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeLockResource(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeLockObject(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// The scope reaches the listener as a bool that is true only when the scope's numeric value is
    /// 0, and the depth is converted through DaE.u. The listener may replace the lock token through
    /// tokens[0].
    /// </summary>
    protected void HandleLockResource(object sender, string path, string owner, SBWebDAVCommon.TSBWebDAVLockScope scope, SBWebDAVCommon.TSBWebDAVDepth depth, long timeout, ref string lockToken) {
      if (fad != null) {
        string[] tokens = new String[]{lockToken};
        ((object)fad as DIa).FireLockObject(u(sender), path, owner, (int)scope == 0, DaE.u(depth), timeout, tokens);
        lockToken = tokens[0];
      }
    }
    
    protected void HandleAfterLockResource(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterLockObject(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeRefreshLock(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeRefreshLock(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// The listener reports through successes[0] whether the refresh worked; the server's incoming
    /// value is the default.
    /// </summary>
    protected void HandleRefreshLock(object sender, string path, string lockToken, long timeout, ref bool success) {
      if (fad != null) {
        bool[] successes = new Boolean[]{success};
        ((object)fad as DIa).FireRefreshLock(u(sender), path, lockToken, timeout, successes);
        success = successes[0];
      }
    }
    
    protected void HandleAfterRefreshLock(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterRefreshLock(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeUnlockResource(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeUnlockObject(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// Same success round-trip as HandleRefreshLock, applied to unlocking with the given token.
    /// </summary>
    protected void HandleUnlockResource(object sender, string path, string lockToken, ref bool success) {
      if (fad != null) {
        bool[] successes = new Boolean[]{success};
        ((object)fad as DIa).FireUnlockObject(u(sender), path, lockToken, successes);
        success = successes[0];
      }
    }
    
    protected void HandleAfterUnlockResource(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterUnlockObject(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeCreateCollection(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeCreateCollection(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    protected void HandleCreateCollection(object sender, string path, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireCreateCollection(u(sender), path, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterCreateCollection(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterCreateCollection(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeCreateCalendar(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeCreateCalendar(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    protected void HandleCreateCalendar(object sender, string path, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireCreateCalendar(u(sender), path, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterCreateCalendar(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterCreateCalendar(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    /// <summary>
    /// Both the old and new paths reach the listener, which may change the action for the rename.
    /// </summary>
    protected void HandleBeforeRenameResource(object sender, string oldPath, string newPath, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeRenameObject(u(sender), oldPath, newPath, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// The overwrite flag passes through unchanged; the result follows the lw/lG round-trip.
    /// </summary>
    protected void HandleRenameResource(object sender, string oldPath, string newPath, bool overwrite, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireRenameObject(u(sender), oldPath, newPath, overwrite, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterRenameResource(object sender, string oldPath, string newPath, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterRenameObject(u(sender), oldPath, newPath, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeCopyResource(object sender, string sourcePath, string destinationPath, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeCopyObject(u(sender), sourcePath, destinationPath, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// Depth is converted with DaE.u, as in HandleLockResource.
    /// </summary>
    protected void HandleCopyResource(object sender, string sourcePath, string destinationPath, bool overwrite, SBWebDAVCommon.TSBWebDAVDepth depth, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireCopyObject(u(sender), sourcePath, destinationPath, overwrite, DaE.u(depth), results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterCopyResource(object sender, string sourcePath, string destinationPath, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterCopyObject(u(sender), sourcePath, destinationPath, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeRemoveResource(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeRemoveObject(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    protected void HandleRemoveResource(object sender, string path, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireRemoveObject(u(sender), path, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterRemoveResource(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterRemoveObject(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    /// <summary>
    /// path is taken by ref, but the listener receives only its value, so the path is never changed
    /// here.
    /// </summary>
    protected void HandleBeforeDownloadResource(object sender, ref string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeDownloadObject(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// The position in the resource is passed through so the listener can serve data from that
    /// offset.
    /// </summary>
    protected void HandleDownloadResource(object sender, string path, long position, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireDownloadObject(u(sender), path, position, results);
        result = lm.lG(results[0]);
      }
    }
    
    /// <summary>
    /// bytesRead is set to 0 first because an out parameter must be assigned on every path,
    /// including when fad is null. The listener is expected to store the data with H during
    /// FireReadObject, since the buffer is read back from the same k9.aq slot right after.
    /// </summary>
    protected void HandleReadResource(object sender, ref byte[] buffer, int count, out int bytesRead, ref int result) {
      bytesRead = 0;
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        try {
          ((object)fad as DIa).FireReadObject(u(sender), count, results);
          // Read after the Fire call, so only data the listener stored during this event, or left
          // from before, is returned.
          byte[] data = clientBuffers.b(u(sender), k9.aq);
          // No stored buffer means 0 bytes read; a stored buffer is copied up to count bytes and any
          // bytes beyond count are not returned.
          bytesRead = (data != null) ? Math.Min(data.Length, count) : 0;
          // Copies the chosen number of bytes from the start of the stored buffer into the start
          // of the server's buffer.
          SBBufferUtils.__Global.SBMove(data, 0, buffer, 0, bytesRead);
          result = lm.lG(results[0]);
        }
        finally {
          // In a finally block, so clientBuffers.V runs for this slot even when the Fire call or
          // the copy throws; result is then left as it was on entry.
          clientBuffers.V(u(sender), k9.aq);
        }
      }
    }
    
    protected void HandleDownloadResourceCompleted(object sender, string path, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireDownloadObjectCompleted(u(sender), path, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleBeforeUploadResource(object sender, ref string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeUploadObject(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// The listener receives a bool that is true only when uploadMode equals 2; any other mode
    /// value, including 0 and 1, becomes false.
    /// </summary>
    protected void HandleUploadResource(object sender, string path, long position, uint uploadMode, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireUploadObject(u(sender), path, position, uploadMode == 2, results);
        result = lm.lG(results[0]);
      }
    }
    
    /// <summary>
    /// The incoming data goes into the k9.ar slot before the listener fires. A null array is stored
    /// with length 0. The finally call runs even if the listener throws, and result is assigned
    /// only when FireWriteObject returns normally.
    /// </summary>
    protected void HandleWriteResource(object sender, byte[] data, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        clientBuffers.x(u(sender), k9.ar, data, 0, (data != null) ? data.Length : 0);
        try {
          ((object)fad as DIa).FireWriteObject(u(sender), results);
        }
        finally {
          clientBuffers.V(u(sender), k9.ar);
        }
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleUploadResourceCompleted(object sender, string path, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireUploadObjectCompleted(u(sender), path, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleBeforeReadProperties(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeBrowse(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// The listener returns all names as one string in lists[0], which starts as k9.ar. Names are
    /// added to subresources only when results[0] equals 1; any other value leaves the list
    /// untouched but still goes through lm.lG into result.
    /// </summary>
    protected void HandleListSubresources(object sender, string path, bool recursive, SBStringList.TElStringList subresources, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        string[] lists = new String[]{k9.ar};
        ((object)fad as DIa).FireListSubObjects(u(sender), path, recursive, lists, results);
        int listResult = results[0];
        if (listResult == 1) {
          string listText = lists[0];
          string[] names = pW.I(listText, etw, true);
          // A null array from pW.I counts as zero names, so nothing is added.
          int nameCount = (names != null) ? names.Length : 0;
          for (int index = 0; index < nameCount; index++) {
            subresources.Add(names[index]);
          }
        }
        result = lm.lG(listResult);
      }
    }
    
    /// <summary>
    /// Unlike HandleListSubresources, this handler has no result to check, so names are added
    /// whatever the listener returns. With no listener the properties list is left as the server
    /// passed it.
    /// </summary>
    protected void HandleListProperties(object sender, string path, SBStringList.TElStringList properties) {
      if (fad != null) {
        string[] lists = new String[]{k9.ar};
        ((object)fad as DIa).FireListAttributes(u(sender), path, lists);
        string[] names = pW.I(lists[0], etw, true);
        int nameCount = (names != null) ? names.Length : 0;
        for (int index = 0; index < nameCount; index++) {
          properties.Add(names[index]);
        }
      }
    }
    
    /// <summary>
    /// The property value starts as k9.ar, not as the server's incoming value, and whatever the
    /// listener leaves in values[0] replaces propertyValue.
    /// </summary>
    protected void HandleReadProperty(object sender, string path, string propertyNamespace, string propertyName, ref string propertyValue, ref int result) {
      if (fad != null) {
        string[] values = new String[]{k9.ar};
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireReadAttribute(u(sender), path, propertyNamespace, propertyName, values, results);
        propertyValue = values[0];
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterReadProperties(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterBrowse(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    protected void HandleBeforeWriteProperties(object sender, string path, ref int action) {
      if (fad != null) {
        int[] actions = new Int32[]{action};
        ((object)fad as DIa).FireBeforeSetAttributes(u(sender), path, actions);
        action = actions[0];
      }
    }
    
    /// <summary>
    /// Namespace, name and value pass straight to the listener; only the result comes back.
    /// </summary>
    protected void HandleWriteProperty(object sender, string path, string propertyNamespace, string propertyName, string propertyValue, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireSetAttribute(u(sender), path, propertyNamespace, propertyName, propertyValue, results);
        result = lm.lG(results[0]);
      }
    }
    
    /// <summary>
    /// Removal of one property is forwarded the same way as a write, with no value.
    /// </summary>
    protected void HandleRemoveProperty(object sender, string path, string propertyNamespace, string propertyName, ref int result) {
      if (fad != null) {
        int[] results = new Int32[]{lm.lw(result)};
        ((object)fad as DIa).FireClearAttribute(u(sender), path, propertyNamespace, propertyName, results);
        result = lm.lG(results[0]);
      }
    }
    
    protected void HandleAfterWriteProperties(object sender, string path, ref int result) {
      if (fad != null) {
        SetUserStatusCode(sender, 0);
        int[] results = new Int32[]{lm.lk(result)};
        ((object)fad as DIa).FireAfterSetAttributes(u(sender), path, results);
        int userStatus = GetUserStatusCode(sender);
        if (userStatus != 0) result = userStatus; else result = lm.u(results[0], result);
      }
    }
    
    /// <summary>A collection of user accounts.</summary>
    public Dap av() {
      return users;
    }
    
    /// <summary>A collection of user accounts.</summary>
    public void f(Dap value) {
      // Handing in the list already held does nothing. A non-null value is passed to userList.rM
      // and users points back at the owned list, so the caller's object is not kept. Null clears
      // the owned list and makes users, and so av, return null.
      if ((object)value != (object)users) if (value != null) {
        userList.rM(value);
        users = userList;
      }
      else {
        userList.Clear();
        users = null;
      }
    }
    
    /// <summary>Specifies the virtual server's root directory.</summary>
    public string aq() {
      return webDavServer.DocumentRoot;
    }
    
    /// <summary>Specifies the virtual server's root directory.</summary>
    public void A(string value) {
      webDavServer.DocumentRoot = value;
    }
    
    /// <summary>Specifies the root directory for internal metadata.</summary>
    public string al() {
      return webDavServer.MetadataRoot;
    }
    
    /// <summary>Specifies the root directory for internal metadata.</summary>
    public void o(string value) {
      webDavServer.MetadataRoot = value;
    }
    
    /// <summary>Specifies the realm to be used in the authentication stage.</summary>
    public string ag() {
      return webDavServer.AuthRealm;
    }
    
    /// <summary>Specifies the realm to be used in the authentication stage.</summary>
    public void L(string value) {
      webDavServer.AuthRealm = value;
    }
    
    /// <summary>Specifies how user authentication will proceed.</summary>
    public int aI() {
      // Bit 1 stands for basic and bit 2 for digest. For example, with both enabled the result is
      // 3; with neither it is 0.
      int authTypes = 0;
      if (webDavServer.AuthBasic) authTypes |= 1;
      if (webDavServer.AuthDigest) authTypes |= 2;
      return authTypes;
    }
    
    /// <summary>Specifies how user authentication will proceed.</summary>
    public void b(int value) {
      // Only bits 1 and 2 are read; other bits are ignored. For example, 2 turns basic off and
      // digest on, and 5 turns basic on and digest off.
      webDavServer.AuthBasic = (value & 1) == 1;
      webDavServer.AuthDigest = (value & 2) == 2;
    }
    
    /// <summary>Specifies the metadata timeout in seconds.</summary>
    public int aO() {
      // The server keeps milliseconds and integer division truncates, so 1500 ms reads back as 1.
      return webDavServer.MetadataFlushTimeout / 1000;
    }
    
    /// <summary>Specifies the metadata timeout in seconds.</summary>
    public void G(int value) {
      // Converts seconds to the server's milliseconds; 30 becomes 30000.
      webDavServer.MetadataFlushTimeout = value * 1000;
    }
    
    /// <summary>Specifies the default file entry.</summary>
    public DaT aC() {
      return defaultEntry;
    }
    
    /// <summary>Specifies the default file entry.</summary>
    public void Y(DaT value) {
      // The old entry goes through pW.e and the field takes back whatever that call leaves. A null
      // value stops there. A non-null value is loaded into a new DaT through rs, so later changes
      // to the caller's object are not seen here.
      object previous = defaultEntry;
      pW.e(ref previous);
      defaultEntry = (DaT)previous;
      if (value != null) {
        defaultEntry = new DaT();
        defaultEntry.rs(value);
      }
    }
    
    protected override string rp(string name) {
      return base.rp(name);
    }
    
    /// <summary>
    /// Handles settings named as two parts, "HTTPStatusCode" plus a connection id; names that do
    /// not split into exactly two parts are passed to the base class.
    /// </summary>
    protected override void M(string name, string value) {
      // Names that pW.K does not break into exactly two parts, including a null result, go
      // straight to the base class.
      string[] parts = pW.K(name);
      int partCount = (parts != null) ? parts.Length : 0;
      if (partCount != 2) {
        base.M(name, value);
        return;
      }
      string idText = parts[1];
      long connectionId;
      // An empty or null id part gives -1. Otherwise StrToInt64Def falls back to -1 when the text
      // is not a number, so SetConnectionStatusCode simply finds no thread to update.
      if (((idText != null) ? idText.Length : 0) > 0) {
        connectionId = SBStrUtils.__Global.StrToInt64Def(parts[1], -1);
      }
      else {
        connectionId = -1;
      }
      // The value is parsed with yn().i and defaults to 0. A status of 0 means no override in the
      // After handlers, so it also clears a status set earlier. A two-part name with any other
      // first part goes to the base class.
      if (pW.x(parts[0], "HTTPStatusCode")) this.SetConnectionStatusCode(connectionId, yn().i(value, 0)); else base.M(name, value);
    }
    
    /// <summary>
    /// The base reset runs first, then ResetState clears the shared collections and subscribes the
    /// event handlers again.
    /// </summary>
    protected override void yk() {
      base.yk();
      ResetState();
    }
    
    /// <summary>
    /// Each owned collection goes through pW.e and its field takes whatever reference comes back;
    /// this happens before the base disposal runs.
    /// </summary>
    public override void ys() {
      object disposed = userList;
      pW.e(ref disposed);
      userList = (Dap)disposed;
      disposed = clientBuffers;
      pW.e(ref disposed);
      clientBuffers = (ll)disposed;
      disposed = fileEntries;
      pW.e(ref disposed);
      fileEntries = (DII)disposed;
      base.ys();
    }
    
    public override void ds() {
      // The user list is pushed into the server's own store here, so changes made through f after
      // start do not reach the running server until ds runs again. The store is cleared first so
      // users removed from userList do not remain.
      webDavServer.Users.UniqueUsernames = userList.D();
      webDavServer.Users.Clear();
      int last = userList.get_Count() - 1;
      for (int index = 0; index <= last; index++) {
        webDavServer.Users.AddUniversalUser(userList.u(index).h);
      }
      // Runs after the users are copied and before the base start, so this notification comes
      // before the server starts.
      k(0, "CWebDAVServer.BeforeStartServer.WebDAVServer", fab);
      base.ds();
    }
    
    public override void dM() {
      k(0, "CWebDAVServer.BeforeStopServer.WebDAVServer", fab);
      // Flushes stored metadata before the base stop runs, while the server object is still set
      // up.
      webDavServer.FlushMetadata();
      base.dM();
    }
    
    [pf("GetClientBuffer")]
    public byte[] Q(long connectionId) {
      return clientBuffers.b(connectionId, k9.aq);
    }
    
    /// <summary>
    /// The body is empty; the arguments are not used.
    /// </summary>
    public void DQ(long connectionId, string value, System.IO.Stream stream) {
    }
    
    /// <summary>
    /// Ignores both arguments and returns whatever pW.ar returns.
    /// </summary>
    public byte[] V(long connectionId, string name) {
      return pW.ar();
    }
    
    public string Y(long connectionId, string name) {
      return "";
    }
    
    public string x(long connectionId, string name) {
      return "";
    }
    
    /// <summary>
    /// Returns null if GetResponseHeader throws and the call to lm.b returns normally; otherwise it
    /// returns the server's header value.
    /// </summary>
    public string G(long connectionId, string headerName) {
      string headerValue = null;
      try {
        headerValue = webDavServer.GetResponseHeader(connectionId, headerName);
      }
      catch (System.Exception error) {
        lm.b(error, "Failed to read the response data");
      }
      return headerValue;
    }
    
    /// <summary>
    /// Returns false for any arguments.
    /// </summary>
    public bool DV(long connectionId, string name, string value) {
      return false;
    }
    
    public string m(long connectionId) {
      return "";
    }
    
    public void m(long connectionId, string value1, string value2, string value3) {
    }
    
    public void W(long connectionId, string value1, string value2, string value3) {
    }
    
    public void Y(long connectionId, byte[] data, string value1, string value2) {
    }
    
    public void s(long connectionId, System.IO.Stream stream, bool flag, string value1, string value2) {
    }
    
    public void A(long connectionId, int value) {
    }
    
    /// <summary>
    /// Two checks come before processing: the id must not belong to an existing client thread (it
    /// is cast to int for the lookup), and the request must hold at least one byte, so a null
    /// request counts as empty. Each failed check calls pW.R with 1048577 and a message. The reply
    /// bytes come straight from ProcessGenericRequest.
    /// </summary>
    public byte[] w(long connectionId, byte[] request) {
      if (webDavServer.GetClientThreadByID((int)(connectionId)) != null) pW.R(1048577, "Connection with the specified ID already exists");
      if (((request != null) ? request.Length : 0) == 0) pW.R(1048577, "No input data");
      return webDavServer.ProcessGenericRequest(connectionId, request);
    }
    
    /// <summary>
    /// Does the same id check as w, then requires headers for which pW.J is false, and lets the
    /// server write into responseBody instead of returning bytes.
    /// </summary>
    public void o(long connectionId, string headers, System.IO.Stream requestBody, System.IO.Stream responseBody) {
      if (webDavServer.GetClientThreadByID((int)(connectionId)) != null) pW.R(1048577, "Connection with the specified ID already exists");
      if (pW.J(headers)) pW.R(1048577, "No request headers provided");
      webDavServer.ProcessGenericRequest(connectionId, headers, requestBody, responseBody);
    }
    
    [pf("SetClientBuffer")]
    public void H(long connectionId, byte[] buffer) {
      clientBuffers.k(connectionId, k9.aq, buffer);
    }
    
    [pf("SetClientFileEntry")]
    public void t(long connectionId) {
      fileEntries.G(connectionId, defaultEntry);
    }
    
    /// <summary>
    /// Every instance returns the single shared factory held in xL.Instance.
    /// </summary>
    public override pu.wy yn() {
      return DIf.xL.Instance;
    }
    
    /// <summary>
    /// Factory for this component type: yZ reports the type, and W builds a new DIf from an owner
    /// and a context. Instance is created once, in the static constructor.
    /// </summary>
    public class xL : DDW.wz
    {
      public override System.Type yZ() {
        return typeof(DIf);
      }
      
      internal static readonly DIf.xL Instance;
      static xL() {
        Instance = new DIf.xL();
      }
      
      public override object W(object owner, object context) {
        return new DIf(owner, context);
      }
      
      public override void dT() {
        base.dT();
      }
      
      public override void dr() {
        base.dr();
      }
    }
  }
}
namespace taltalin {
  /// <summary>
  /// Sealed holder of four fields that callers set and read directly or through the accessors
  /// below. T and ffc have setters only, and ffd and h have both a getter and a setter.
  /// </summary>
  internal sealed class DIX
  {
    protected internal DII T = null;
    protected internal long ffc = 0;
    protected internal DaT ffd = null;
    protected internal bool h = false;
    [System.Runtime.CompilerServices.SpecialName]
    public void o(DII value) {
      T = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void Y(long value) {
      ffc = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public DaT Q() {
      return ffd;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void c(DaT value) {
      ffd = value;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public bool J() {
      return h;
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public void u(bool value) {
      h = value;
    }
  }
}
namespace taltalin {
  /// <summary>Determines the WebDAV lock scope.</summary>
  [pQ("WebDAVLockScope")]
  public class DIg
  {
    /// <summary>
    /// Takes no arguments and sets nothing; the type declares no fields, so instances carry no
    /// state.
    /// </summary>
    public DIg() {
    }
  }
}
