namespace AeadCipher {
  internal interface IErrorNotifier {
    void FireConnected();
    void FireDataIn(byte[] text, bool EOL);
    void FireDisconnected();
    void FireError(int errorCode, string description);
    void FireReadyToSend();
  }
}
