/*
 * Matches the six address-keyed callbacks of ITcpServerEvents but extends VaQ. Lowercase string
 * and String are the same type, so the signatures are identical.
 */
using System;

namespace norviNor {
  internal interface Vld : VaQ {
    void FireConnected(string address,int port,String Description);
    void FireConnectionRequest(string address,int port,bool[] accept);
    void FireDataIn(string address,byte[] data,bool last);
    void FireDisconnected(string address,int port,String Description);
    void FireError(string address,int port,String Description);
    void FireReadyToSend(string address);
  }
}
