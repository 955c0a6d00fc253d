using System;

namespace norviNor {
  /// <summary>
  /// Server-side contract keyed by remote address; it extends ISslServerEvents.
  /// </summary>
  internal interface ITcpServerEvents : ISslServerEvents {
    void FireConnected(String address,int port,String Description);
    /// <summary>
    /// accept is a one-element array written by the handler.
    /// </summary>
    void FireConnectionRequest(String address,int port,bool[] accept);
    void FireDataIn(String address,byte[] data,bool last);
    void FireDisconnected(String address,int port,String Description);
    void FireError(String address,int port,String Description);
    void FireReadyToSend(String address);
  }
}
