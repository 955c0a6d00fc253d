/*
 * Accepts many client connections on one pipe name, keeping each as a ServerConnection in a
 * Hashtable keyed by a GUID string, and passes their events on to the container when it implements
 * IConnectionNotifier. One pending ServerConnection (mCurrentConnection) listens at a time. When
 * it reports connected, FireConnected calls AcceptConnection, which stores it in the table and,
 * while repeat is set and MaxConnections allows, starts the next listener. Send and disconnect
 * calls look up a connection by id and throw on an unknown id. CloseAll stops listening,
 * disconnects every entry and then waits until the table is empty.
 */
using System;
using System.Collections;
using Transport.Streams;

namespace AeadCipher {
internal partial class PipeServer2 : PipeTransport, IConnectionNotifier {

  private IConnectionNotifier mEvent;

  // settings
  private bool repeat;
  /// <summary>
  /// Defaults that each new ServerConnection copies from this object in its constructor.
  /// </summary>
  private byte[] mDefaultEol;
  private int mLineLength;
  private bool mDefaultSingleLineMode;
  private int mDefaultTimeout;

  // channel management
  private ServerConnection mCurrentConnection;
  /// <summary>
  /// 0 means no limit; with a positive value, for example 2, a new listener starts after the first
  /// accept (2 &gt; 1) but not after the second (2 &gt; 2 is false). A negative value stops
  /// listening after the first accept.
  /// </summary>
  private int maxConnections;
  private PipeTransport.SecurityAttributes security;

  // a "hashtable" of individual connection components
  private Hashtable connections = new Hashtable();

  public PipeServer2(object container, object tObject) : base(container, tObject) {
    if (!PlatformSupport.IsSupported()) {
      throw new Exception("The PipeServer component is not available on this operating system.");
    }
    if (container is IConnectionNotifier) {
      mEvent = (IConnectionNotifier)container;
    }
    SetListening(false);
  }

  public override void OnInterruptRequest(bool disposing) {
    if (disposing && !IsDisposed) {
      CloseAll();
    }
    base.OnInterruptRequest(disposing);
  }

  /**
   * Accessors
   */
  public byte[] GetDefaultEOL() {
    return mDefaultEol;
  }

  public void SetDefaultEOL(byte[] value) {
    mDefaultEol = BufferHelper.Copy(value);
  }

  public int GetLineLength() {
    return mLineLength;
  }

  public void SetLineLength(int value) {
    mLineLength = value;
  }

  public bool IsDefaultSingleLineMode() {
    return mDefaultSingleLineMode;
  }

  public void SetDefaultSingleLineMode(bool value) {
    mDefaultSingleLineMode = value;
  }

  public int GetDefaultTimeout() {
    return mDefaultTimeout;
  }

  public void SetDefaultTimeout(int value) {
    mDefaultTimeout = value;
  }

  public void RaiseError(int errorCode, string description) {
    // Errors that belong to no connection are raised with connection id "0".
    FireError("0", errorCode, description);
  }

  /**
   * Code executed on Event received methods
   */
  public virtual void FireError(string connectionId, int errorCode, string description) {
    if (mEvent != null) {
      mEvent.FireError(connectionId, errorCode, description);
    }
  }

  public virtual void FireConnected(string connectionId) {
    // AcceptConnection runs before the container's event, so a pending listener is already in the
    // table when the container's handler runs.
    AcceptConnection(connectionId);
    if (mEvent != null) {
      mEvent.FireConnected(connectionId);
    }
  }

  public virtual void FireDataIn(string connectionId, byte[] text, bool EOL) {
    if (mEvent != null) {
      mEvent.FireDataIn(connectionId, text, EOL);
    }
  }

  public virtual void FireDisconnected(string connectionId) {
    if (mEvent != null) {
      mEvent.FireDisconnected(connectionId);
    }
  }

  public virtual void FireReadyToSend(string connectionId) {
    if (mEvent != null) {
      mEvent.FireReadyToSend(connectionId);
    }
  }

  // PendingConnection readonly
  public bool IsListening() {
    // Returns the repeat flag, which AcceptConnection also checks before starting another
    // listener.
    return repeat;
  }

  // Connections readonly
  public Hashtable GetConnections() {
    // Returns the live table itself; entries can change while the caller uses it.
    return connections;
  }

  /**
   * Methods called by the PipeServer caller.
   */
  // StartListening()
  public void StartListening() {
    SetListening(true);
  }

  // StopListening()
  public void StopListening() {
    SetListening(false);
  }

  public void SendBytesTo(string connectionId, byte[] data) {
    GetConnection(connectionId).WriteBytes(data);
  }

  public void SendFileTo(string connectionId, string file) {
    GetConnection(connectionId).AttachFile(file);
  }

  public void SendLineTo(string connectionId, string text) {
    GetConnection(connectionId).SendLine(text);
  }

  public void SendDataTo(string connectionId, byte[] data) {
    GetConnection(connectionId).WriteBytes(data);
  }

  public void SendRangeTo(string connectionId, byte[] data, int offset, int count) {
    GetConnection(connectionId).WriteRange(data, offset, count);
  }

  public void SendTextTo(string connectionId, string text) {
    SendDataTo(connectionId, BufferHelper.ToBytes(text, GetEncoding()));
  }

  public void SendStreamTo(string connectionId, ChunkStream stream) {
    GetConnection(connectionId).SendStream(stream);
  }

  // Disconnect()
  public void ShutdownConnection(string connectionId) {
    GetConnection(connectionId).Disconnect();
  }

  public void InterruptConnection(string connectionId) {
    GetConnection(connectionId).Interrupt();
  }

  // stops listening and shuts down every existing connection
  public void CloseAll() {
    if (repeat) {
      SetListening(false);
    }
    // The loop walks a snapshot because Disconnect can remove entries from the table. Each key
    // is checked again before use.
    IEnumerator keys = PlatformHelper.GetKeysEnumerator((Hashtable)connections.Clone());
    while (keys.MoveNext()) {
      string key = (string)keys.Current;
      if (connections.ContainsKey(key)) {
        ServerConnection conn = GetConnection(key, false);
        if (conn != null) {
          conn.Disconnect();
        }
      }
    }
    // Blocks with no timeout until every entry has been removed, for example by RemoveConnection.
    while (PlatformHelper.GetCount(connections) > 0) {
      WaitRemaining();
    }
  }

  /**************************************************
   * Private methods & members and protected stubs *
   **************************************************/
  // get a connection's component by id
  // returns existing or throws based on boolean flag
  private ServerConnection GetConnection(string connectionId) {
    return GetConnection(connectionId, true);
  }

  private ServerConnection GetConnection(string connectionId, bool throwOnNotFound) {
    object conn = null;
    lock (SyncRoot) {
      conn = PlatformHelper.SynchronizedGet(connections, connectionId);
    }
    // An unknown id returns null when throwOnNotFound is false, and throws
    // ErrorInvalidConnectionId otherwise.
    if (throwOnNotFound && conn == null) {
      throw new ServiceException(ErrorInvalidConnectionId, "Invalid connectionID.");
    }

    return (ServerConnection)conn;
  }

  internal override void WaitFor(int timeout) {
    base.WaitFor(timeout);
    // After the base wait, each connection found in a snapshot of the table processes its pending
    // input, so one wait serves all connections; ids removed in the meantime are skipped.
    IEnumerator keys = PlatformHelper.GetKeysEnumerator((Hashtable)connections.Clone());
    while (keys.MoveNext()) {
      string key = (string)keys.Current;
      if (connections.ContainsKey(key)) {
        ServerConnection conn = GetConnection(key, false);
        if (conn != null) {
          conn.ProcessPendingInput();
        }
      }
    }
  }

  protected internal override string ApplySetting(PropertyReader setting) {
    if (setting.Matches("MaxConnections")) {
      if (setting.IsGet()) {
        return maxConnections.ToString();
      }
      // Takes effect at the next accept, where AcceptConnection compares it with the current
      // count.
      maxConnections = setting.GetInt();
      return "";
    }
    return base.ApplySetting(setting);
  }

  public void RemoveConnection(string connectionId) {
    lock (SyncRoot) {
      // The entry is removed before Disconnect and Dispose run, all under the lock, so a second
      // call with the same id finds nothing and does nothing.
      if (connections.ContainsKey(connectionId)) {
        ServerConnection connection = GetConnection(connectionId);
        connections.Remove(connectionId);
        connection.Disconnect();
        connection.Dispose();
      }
    }
  }

  //get Default Security Information
  public PipeTransport.SecurityAttributes GetSecurityAttributes() {
    return security;
  }

  // catch new connections
  private void AcceptConnection(string connectionId) {
    // Only the id of the pending listener is accepted; any other id leaves the table and
    // mCurrentConnection unchanged.
    if (mCurrentConnection != null && mCurrentConnection.GetConnectionId().Equals(connectionId)) {
      lock (SyncRoot) {
        if (mCurrentConnection != null) {
          PlatformHelper.SynchronizedSet(connections, connectionId, mCurrentConnection);
        }
      }

      if (repeat) {
        if ((maxConnections == 0) || (maxConnections > 0 && (maxConnections > connections.Count))) {
          ListenForConnection();
          return;
        }
      }
      // Reached when repeat is false or the limit has been reached, so no listener remains
      // pending.
      mCurrentConnection = null;
    }
  }

  // create a new pipe connection
  private void ListenForConnection() {
    // Each listener gets a new GUID id, which also becomes its key in the table once it is
    // accepted.
    string id = Guid.NewGuid().ToString();
    lock (SyncRoot) {
      mCurrentConnection = new ServerConnection(this, id);
      try {
        mCurrentConnection.Listen();
        return;
      }
      catch (ServiceException e) {
        // ErrorCode403 is reported through RaiseError and leaves the new connection without a
        // listener; any other ServiceException is thrown again.
        if (e.GetErrorCode() == ErrorCode403) {
          RaiseError(e.GetErrorCode(), e.BuildMessage());
          return;
        }
        throw e;
      }
    }
  }
}

}
