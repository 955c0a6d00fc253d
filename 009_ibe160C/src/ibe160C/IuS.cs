namespace ibe160C {
  // Events an MLLP server engine (IlO) raises on the component that owns it: the MLLP server
  // events the Mllpserver component takes (IComponentEvents), and its log.
  internal interface IuS : EngineInternal.IComponentEvents {
    void FireLog(string connectionId, int logLevel, string message, string logType);
  }
}
