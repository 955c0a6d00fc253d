namespace ibe160C {
  // Events an MLLP server engine (IlO) raises on the component that owns it.
  internal interface IuS {
    void FireConnected(string connectionId, int statusCode, string description);
    void FireConnectionRequest(string address, int port, bool[] accept);
    void FireDisconnected(string connectionId, int statusCode, string description);
    void FireEndTransfer(string connectionId);
    void FireStartTransfer(string connectionId);
    void FireTransfer(string connectionId, long bytesTransferred, byte[] text);
    void FireLog(string connectionId, int logLevel, string message, string logType);
    void FireError(string connectionId, int errorCode, string description);
    void FireAckIn(string connectionId, bool accepted);
    void FireAckOut(string connectionId, bool[] accept);
  }
}
