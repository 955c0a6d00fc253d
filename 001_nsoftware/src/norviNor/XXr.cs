/*
 * Declares connection, error and progress callbacks whose signatures match Vly, so one class can
 * implement both.
 */
using System;

namespace norviNor {
  internal interface XXr {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireProgress(int percentDone);
  }
}
