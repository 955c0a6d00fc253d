/*
 * Declares host-keyed secure-channel callbacks on the server side, and ITcpServerEvents and XVz
 * extend it. The int array and the bool array let a handler pass values back to the caller.
 */
using System;

namespace norviNor {
  internal interface ISslServerEvents {
    void FireSSLClientAuthentication(String host,byte[] certEncoded,String certSubject,String certIssuer,String status,bool[] accept);
    void FireSSLStatus(String host,String message);
    void FireSSLConnectionRequest(String originatingAddress,String clientCertSubject,String clientCertHash,int[] chosen,String[] lookupHosts,String[] certSubjects,String[] certHashes);
  }
}
