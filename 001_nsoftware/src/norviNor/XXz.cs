/*
 * Has the same signatures as XXy, so a class that implements both satisfies each with the same six
 * methods.
 */
using System;
using System.Net.Sockets;

namespace norviNor {
  internal interface XXz {
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDisconnected(int statusCode,String Description);
    void FireError(int errorCode,String Description);
    void FireStderr(byte[] bytes,bool eof);
    void FireStdout(byte[] bytes,bool eof);
  }
}
