/*
 * Declares error and response callbacks whose signatures match Vlk exactly.
 */
using System;

namespace norviNor {
  internal interface XXQ {
    void FireError(int errorCode,String Description);
    void FireResponse(int statusCode,String status,String location,int port,int ttl,int timewait,String body,bool last);
  }
}
