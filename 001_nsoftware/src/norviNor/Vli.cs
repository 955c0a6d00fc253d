/*
 * Declares error, request-completion and cache-entry callbacks whose signatures match XXV, and has
 * no base contract.
 */
using System;

namespace norviNor {
  internal interface Vli {
    void FireError(int errorCode,String Description);
    void FireRequestComplete(int resultCode,int replyCode,String replyMessage);
    void FireDNSCacheEntry(String name,int cacheType,int rDClass,int ttl,String address,String text,String nameServer);
  }
}
