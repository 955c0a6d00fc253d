using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace TlsHandshake {
  /// <summary>
  /// The TCP listener of SysLog's TCP mode (ManagementSession), written from its calls: it accepts
  /// connections on the local host and port, runs each as a channel (ProxyTunnel) over the accepted
  /// socket, and hands each connection's events to the session under the connection's id.
  /// </summary>
  internal class StoreProxy {
    private readonly ManagementSession session;
    private readonly object owner;
    private readonly ConcurrentDictionary<object, object> connections = new ConcurrentDictionary<object, object>();
    private Socket listener;
    private string localHost = "";
    private int localPort;
    private bool keepAlive;
    private bool serverFlag;
    private bool ipv6Enabled;
    private bool secure;
    private Certificate2 certificate;
    private int nextId;

    public StoreProxy(ManagementSession session, object owner, ManagementSession events) {
      this.session = events ?? session;
      this.owner = owner;
    }

    public void SetLocalHost(string value) { localHost = value ?? ""; }
    public string GetLocalHost() { return localHost; }
    public void SetLocalPort(int value) { localPort = value; }
    public int GetLocalPort() { return localPort; }
    public void SetKeepAlive(bool value) { keepAlive = value; }
    public void SetServerFlag(bool value) { serverFlag = value; }
    public void SetIpv6Enabled(bool value) { ipv6Enabled = value; }
    public bool IsSecure() { return secure; }
    public void SetSecure(bool value) { secure = value; }
    public Certificate2 GetClientCertificateBase() { return certificate; }
    public Certificate2 GetDefaultCertificate() { return certificate; }
    public void SetClientCertificate(Certificate2 value) { certificate = value; }
    public ConcurrentDictionary<object, object> GetConnections() { return connections; }

    public ProxyTunnel GetConnection(object connectionId) {
      object connection;
      return connectionId != null && connections.TryGetValue(connectionId, out connection) ? (ProxyTunnel)connection : null;
    }

    // Disposal (ManagementSession.SetSuspended, from SyslogClient's dispose): the listener closes and
    // every connection is disposed (ProxyTunnel.OnGuiAvailable).
    public void OnEnabledChanged(bool disposing) {
      Socket current = listener;
      listener = null;
      if (current != null) current.Close();
      foreach (object connection in connections.Values) ((ProxyTunnel)connection).OnGuiAvailable(disposing);
      connections.Clear();
    }

    // The listener's own setting (UseIPv6); the session passes every other setting to its client.
    public Task<string> GetSettingAsync(ConfigEntry entry) {
      if (entry.KeyEquals("UseIPv6") && !entry.IsFlag()) ipv6Enabled = entry.GetBool();
      return Task.FromResult("");
    }

    /// <summary>
    /// Starting binds and listens (port 0 takes a free port, read back by GetLocalPort); stopping
    /// closes the listener and every accepted connection.
    /// </summary>
    public async Task ListenAsync(bool listen) {
      if (listen) {
        if (listener != null) return;
        IPAddress address = localHost.Length == 0 ? (ipv6Enabled ? IPAddress.IPv6Any : IPAddress.Any) : NetworkHelpers.ResolveHostAddresses(localHost)[0];
        Socket socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        try {
          socket.Bind(new IPEndPoint(address, localPort));
          socket.Listen(100);
        } catch (SocketException ex) {
          socket.Close();
          throw new MailException(ex, 5001, "Could not bind server socket: " + ex.Message);
        }
        IPEndPoint bound = (IPEndPoint)socket.LocalEndPoint;
        localPort = bound.Port;
        if (localHost.Length == 0) localHost = bound.Address.ToString();
        listener = socket;
        Task accepting = AcceptLoopAsync(socket);
        return;
      }
      Socket current = listener;
      listener = null;
      if (current != null) current.Close();
      foreach (object key in connections.Keys) {
        object connection;
        if (connections.TryRemove(key, out connection)) {
          try {
            await ((ProxyTunnel)connection).ConnectInternalAsync(false, false).ConfigureAwait(false);
          } catch (MailException) {
          }
        }
      }
    }

    private async Task AcceptLoopAsync(Socket socket) {
      while (listener == socket) {
        Socket client;
        try {
          client = await Task.Factory.FromAsync(socket.BeginAccept, socket.EndAccept, null).ConfigureAwait(false);
        } catch (Exception) {
          return; // the listener was closed
        }
        string id = (++nextId).ToString();
        Connection connection = new Connection(this, id, owner, client);
        connection.SetKeepAlive(keepAlive);
        if (certificate != null) connection.SetClientCertificate(certificate);
        connections[id] = connection;
        Task run = RunAsync(connection);
      }
    }

    private static async Task RunAsync(Connection connection) {
      try {
        await connection.ConnectInternalAsync(true, false).ConfigureAwait(false);
      } catch (MailException) {
      }
    }

    /// <summary>
    /// An accepted connection: its events go to the session with the connection's id.
    /// </summary>
    private class Connection : ProxyTunnel {
      private readonly StoreProxy server;
      private readonly string id;

      public Connection(StoreProxy server, string id, object owner, Socket socket) : base(owner, socket, null) {
        this.server = server;
        this.id = id;
      }

      public override Task SendReplyAsync(int code, String text) {
        return server.session.NotifyClientConnectedAsync(id, code, text);
      }

      public override Task SendPayloadAsync(byte[] data, bool last) {
        return server.session.SendClientDataAsync(id, data, last);
      }

      public override async Task SendAuthenticationAsync(int code, String text) {
        await server.session.NotifyClientDisconnectedAsync(id, code, text).ConfigureAwait(false);
        object removed;
        server.connections.TryRemove(id, out removed);
      }

      public override Task OpenTunnelAsync(int code, String text, System.Threading.CancellationToken cancellationToken) {
        return server.session.LogConnectionAsync(id, code, text);
      }

      public override Task FireSSLStatus(String message, System.Threading.CancellationToken cancellationToken) {
        return server.session.ReportSslStatusAsync(id, message);
      }

      public override Task FireSSLServerAuthentication(byte[] certEncoded, String certSubject, String certIssuer, String status, bool[] accept, System.Threading.CancellationToken cancellationToken) {
        return server.session.AuthenticateClientAsync(id, certEncoded, certSubject, certIssuer, status, accept);
      }
    }
  }
}
