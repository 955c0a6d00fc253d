using System;

namespace norviNor {
  /// <summary>
  /// Short-named callback contract that inherits ISslClientEvents.
  /// </summary>
  internal interface XVw : ISslClientEvents {
    void B(byte[] buffer,int offset,int len);
    void G(byte[] buffer,int offset,int len);
    void o();
    void n();
    void R(int cut,String alert);
    /// <summary>
    /// accept is a one-element array the handler writes to.
    /// </summary>
    void u(byte[] certEncoded,String certSubject,String certIssuer,String status,bool[] accept);
  }
}
