using System;

namespace norviNor {
  /// <summary>
  /// Minimal contract with status, error and trail events; inherits ISslClientEvents.
  /// </summary>
  internal interface XVi : ISslClientEvents {
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FirePITrail(int direction,String message);
  }
}
