namespace AeadCipher {
  internal interface IProcessOutputEvents {
    void FireError(int errorCode, string description);
    void FireReadyToSend();
    void FireStderr(byte[] text, bool EOL);
    void FireStdout(byte[] text, bool EOL);
  }
}
