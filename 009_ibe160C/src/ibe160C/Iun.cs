namespace ibe160C {
  // Events an AS1 receiver engine (Ifw) raises on the component that owns it.
  internal interface Iun : JS {
    void FireError(int errorCode, string description);
    void FireConnectionStatus(string connectionEvent, int statusCode, string description);
    void FireHeader(string field, string value);
    void FirePITrail(int direction, string message);
    void FireStartTransfer();
    void FireTransfer(long bytesTransferred);
    void FireEndTransfer();
  }
}
