namespace ibe160C {
  // Events a GISB sender engine (GisbSenderEngine) raises on the component that owns it.
  internal interface Iut {
    void FireConnected(int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireHeader(string field, string value);
    void FireLog(string logType, byte[] logMessage);
    void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
    void FireSSLStatus(string message);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
  }
}
