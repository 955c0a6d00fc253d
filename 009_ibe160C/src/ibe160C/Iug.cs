namespace ibe160C {
  // Events an AS3 sender engine (IfK) raises on the component that owns it.
  internal interface Iug {
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireError(int errorCode, string description);
    void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
    void FireEndTransfer(int direction);
    void FirePITrail(int direction, string message);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireSSLStatus(string message);
    void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
  }
}
