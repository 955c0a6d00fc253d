/*
 * Declares the same six connection, data and readiness callbacks as ITcpClientEvents, but over
 * Val.
 */
using System;

namespace norviNor {
  internal interface Vlf : Val {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDataIn(byte[] data,bool last);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireReadyToSend();
  }
}
