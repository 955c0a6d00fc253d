/*
 * Declares connection lifecycle, incoming data, readiness and error callbacks over
 * ISslClientEvents. Vlf declares the same six members but extends Val instead.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Single-connection data contract that inherits ISslClientEvents.
  /// </summary>
  internal interface ITcpClientEvents : ISslClientEvents {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDataIn(byte[] data,bool last);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireReadyToSend();
  }
}
