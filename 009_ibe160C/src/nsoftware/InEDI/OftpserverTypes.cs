namespace nsoftware.InEDI {
  /// <summary>A client connection of Oftpserver (a view over the engine's connection).</summary>
  public sealed class OFTPConnection {
    private ibe160C.TcpServerConnection obj;
    internal OFTPConnection(ibe160C.TcpServerConnection obj) { this.obj = obj; }

    /// <summary>The connection's id.</summary>
    public string ConnectionId { get { return obj.amd; } }
    /// <summary>Whether the connection is open.</summary>
    public bool Connected { get { return obj.of(); } }
    /// <summary>The client's address.</summary>
    public string RemoteHost { get { return obj.GetRemoteHost(); } }
    /// <summary>The client's port.</summary>
    public int RemotePort { get { return obj.oH(); } }
  }

  /// <summary>The open connections of Oftpserver by id (a view over the engine's connections).</summary>
  public sealed class OFTPConnectionMap : System.Collections.Generic.IEnumerable<OFTPConnection> {
    private System.Collections.IDictionary connections;
    internal OFTPConnectionMap(System.Collections.IDictionary connections) { this.connections = connections; }

    public int Count { get { return connections.Count; } }
    public OFTPConnection this[string connectionId] { get { ibe160C.TcpServerConnection c = connections[connectionId] as ibe160C.TcpServerConnection; return c == null ? null : new OFTPConnection(c); } }
    public System.Collections.Generic.IEnumerator<OFTPConnection> GetEnumerator() {
      foreach (ibe160C.TcpServerConnection c in new System.Collections.ArrayList(connections.Values)) yield return new OFTPConnection(c);
    }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
  }
}
