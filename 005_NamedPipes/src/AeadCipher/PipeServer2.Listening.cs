namespace AeadCipher {
internal partial class PipeServer2 {
  // Turning listening on arms the first pipe instance; turning it off closes the waiting one.
  public void SetListening(bool value) {
    if (value == repeat) {
      return;
    }
    repeat = value;
    if (value) {
      ListenForConnection();
      return;
    }
    ServerConnection pending = mCurrentConnection;
    mCurrentConnection = null;
    if (pending != null) {
      pending.Disconnect();
    }
  }
}
}
