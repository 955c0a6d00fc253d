/*
 * Declares connection, error and progress callbacks whose signatures match XXr, differing only in
 * the name of the progress parameter.
 */
using System;

namespace norviNor {
  internal interface Vly {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireProgress(int bytesCopied);
  }
}
