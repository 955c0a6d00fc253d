using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace CertificateTools {
  /// <summary>
  /// TCP server engine over the listener: each accepted socket becomes a connection (CreateConnection)
  /// registered under an id, started on its own thread (ReleaseConnection), and its events come back
  /// here by id (the SslConnection relays): data goes to HandleData, a failed connect or a disconnect
  /// removes the id.
  /// </summary>
  internal partial class SocketServer : SocketListener {
    public const int InvalidConnectionCode = 126;
    protected internal Hashtable Connections = new Hashtable();
    private bool acceptEnabled = true;
    private bool secure;
    private Certificate2 certificate;
    private int nextId;

    public SocketServer(object component, object owner) : base(component, owner) { }

    // ---- hooks the servers override ----
    protected internal virtual TcpClientControl CreateConnection(Socket socket, String connectionId) {
      return new SslConnection(this, socket, SyncRoot, connectionId);
    }
    /// <summary>Starts a registered connection (runs on the connection's own thread).</summary>
    protected internal virtual void ReleaseConnection(Object connection) {
      OnConnectionAccepted(connection);
    }
    protected internal virtual void OnConnectionAccepted(Object connection) {
      TcpClientControl c = (TcpClientControl)connection;
      lock (c.GetLock()) c.ConnectInternal(true, false);
    }
    protected internal virtual void HandleData(String connectionId, byte[] data, bool lineComplete) { }
    protected internal virtual bool AllowConnection() { return true; }
    protected internal virtual void ValidateConnection(String host, int port, bool[] accept) { }

    // ---- accepting ----
    protected internal override bool HasFreeSlot() { return acceptEnabled && AllowConnection(); }

    protected internal override bool HandleAccepted(Socket socket) {
      IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
      bool[] accept = new bool[] { true };
      ValidateConnection(remote.Address.ToString(), remote.Port, accept);
      if (!accept[0]) return false;
      string connectionId = (++nextId).ToString();
      TcpClientControl connection = CreateConnection(socket, connectionId);
      connection.SetSecureMode(secure);
      if (certificate != null) connection.SetSslCertificate(certificate);
      // Registered before its thread starts, so events raised while starting find it by id.
      lock (SyncRoot) Connections[connectionId] = connection;
      Thread thread = new Thread(delegate () { ReleaseConnection(connection); });
      thread.IsBackground = true;
      thread.Start();
      return true;
    }

    public void SetAcceptEnabled(bool value) { acceptEnabled = value; }

    public TcpClientControl GetConnection(Object connectionId) {
      object connection;
      lock (SyncRoot) connection = Connections[connectionId];
      if (connection == null) throw new NativeException(InvalidConnectionCode, "Invalid connectionID.");
      return (TcpClientControl)connection;
    }

    public virtual void CloseConnection(Object connectionId) {
      TcpClientControl connection = GetConnection(connectionId);
      lock (connection.GetLock()) connection.ConnectInternal(false, false);
    }

    public void Send(String connectionId, byte[] data) {
      TcpClientControl connection = GetConnection(connectionId);
      lock (connection.GetLock()) connection.SendBytesInternal(data);
    }

    public int GetPort() { return GetLocalPort(); }
    public void SetPort(int value) { SetLocalPort(value); }
    public new bool IsListening() { return base.IsListening; }
    public bool IsSecure() { return secure; }
    public void SetSecure(bool value) { secure = value; }
    public Certificate2 GetCertificate() { return certificate; }
    public void SetCertificate(Certificate2 value) { certificate = value; }
    /// <summary>One round of waiting that also delivers queued events on the active thread.</summary>
    public void Poll() { WaitFor(20); }
    public void StopListening() { SetListening(false); }

    // ---- hooks the WebSocket server (WebSocketClient2) overrides ----
    private string productName = "";
    public virtual void Initialize(string value) { productName = value; }
    public string GetProductName() { return productName; }
    public virtual void SetConnectionOption(Object connectionId, String value) { }
    public virtual void SetConnectionString(Object connectionId, String value) { }
    protected internal override string ApplyOption(PropertyRequest request) { return ConfigureProperty(request); }
    protected internal virtual String ConfigureProperty(PropertyRequest request) { return base.ApplyOption(request); }
    protected internal virtual void OnConnectionRequest(string address, int port, bool[] accept) { }
    public virtual void OnReadyToSend(string connectionId) { }
    protected internal virtual void OnError(string connectionId, int errorCode, string description) { }

    // ---- events of the connections, by id ----
    public void _Y7C(string connectionId, int code, string description) {
      if (code != 0) lock (SyncRoot) Connections.Remove(connectionId);
      OnSocketConnected(connectionId, code, description);
    }
    public void _YoI(string connectionId) { }
    public void _64j(string connectionId, byte[] data, bool endOfLine) { HandleData(connectionId, data, endOfLine); OnSocketData(connectionId, data, endOfLine); }
    public void _qSG(string connectionId, int code, string description) {
      lock (SyncRoot) Connections.Remove(connectionId);
      OnSocketDisconnected(connectionId, code, description);
    }
    public void _uaG(string connectionId, int code, string description) { FireError(code, connectionId + ": " + description); OnSocketError(connectionId, code, description); }
    public void _ING(string connectionId, string message) { FireSSLStatus(message); OnSocketSslStatus(connectionId, message); }
    public void _qJh(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
    }
    /// <summary>TLS connection request: the server's certificate settings stand as they are.</summary>
    public void _IiB(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType,
        string[] certStore, string[] certPassword, string[] certSubject) { }

    // ---- the same connection events as hooks (the syslog TCP transport overrides them) ----
    protected internal virtual void OnSocketConnected(string connectionId, int statusCode, string description) { }
    protected internal virtual void OnSocketAuthentication(string connectionId, int statusCode, bool[] accept) { }
    protected internal virtual void OnSocketData(string connectionId, byte[] data, bool endOfLine) { }
    protected internal virtual void OnSocketDisconnected(string connectionId, int statusCode, string description) { }
    protected internal virtual void OnSocketError(string connectionId, int errorCode, string description) { }
    public virtual void OnSocketStatus(string message) { }
    public virtual void OnSocketSslClientAuthentication(object connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
    public virtual void OnSocketSslStatus(object connectionId, string message) { }
    public virtual void OnSocketSslServerAuthentication(object connectionId, string certSubject, string certIssuer, int[] types, string[] subjects, string[] issuers, string[] statuses) { }
  }
}
