namespace ibe160C {
  // Events a GISB receiver engine (GisbReceiverEngine) raises on the component that owns it.
  internal interface IuK {
    void FireLog(string logType, byte[] logMessage);
  }
}
