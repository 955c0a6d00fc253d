/*
 * Declares the four connection and error callbacks that Vly and XXr also declare, with no base
 * contract.
 */
using System;

namespace norviNor {
  internal interface XVc {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
  }
}
