namespace ibe160C {
  // Events a RosettaNet sender engine (RnifSenderEngine) raises on the component that owns it.
  internal interface IJf : JS {
    void FireConnected(int statusCode, string description);
    void FireDisconnected(int statusCode, string description);
    void FireRedirect(string location, bool[] accept);
    void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure);
    void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    void FireError(int errorCode, string description);
  }
}
