/*
 * Defines the two secure-channel callbacks that many client contracts in this namespace inherit.
 */
using System;

namespace norviNor {
  internal interface ISslClientEvents {
    void FireSSLStatus(String state);
    void FireSSLServerAuthentication(byte[] certEncoded,String certSubject,String certIssuer,String status,bool[] accept);
  }
}
