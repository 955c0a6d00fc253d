namespace ibe160C {
  // Connection events a TCP server engine (TcpServerEngine) raises on the component that owns it.
  internal interface IJb {
    void FireConnectionRequest(string address, int port, bool[] accept);
    void FireConnected(string connectionId, int statusCode, string description);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireError(string connectionId, int errorCode, string description);
    void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string connectionId, string message);
  }
}
