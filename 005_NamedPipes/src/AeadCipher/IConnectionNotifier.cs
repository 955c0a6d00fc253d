namespace AeadCipher {
  internal interface IConnectionNotifier {
    void FireConnected(string connectionId);
    void FireDataIn(string connectionId, byte[] text, bool EOL);
    void FireDisconnected(string connectionId);
    void FireError(string connectionId, int errorCode, string description);
    void FireReadyToSend(string connectionId);
  }
}
