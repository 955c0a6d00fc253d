namespace ibe160C {
  // Events an AS3 sender engine (IfK) raises on the component that owns it: the FTP client's
  // events, the same as the AS3 receiver engine's (IuP).
  internal interface Iug : IuP {
  }
}
