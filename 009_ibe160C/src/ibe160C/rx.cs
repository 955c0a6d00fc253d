namespace ibe160C {
  // Events an SFTP engine (SftpEngine) raises on the component that owns it: connection, listing and transfers.
  internal interface rx {
    void FireConnected(int statusCode, string description);
    void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
    void FireDisconnected(int statusCode, string description);
    void FireEndTransfer(int direction, string localFile, string remoteFile);
    void FireStartTransfer(int direction, string localFile, string remoteFile);
    void FireTransfer(int direction, string localFile, string remoteFile, long bytesTransferred, int percentDone, byte[] text, bool[] cancel);
  }
}
