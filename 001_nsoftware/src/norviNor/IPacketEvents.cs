/*
 * Declares packet, connection and secure-channel callbacks without inheriting ISslClientEvents.
 * Its SSL callbacks add an address and a port, so their signatures differ from those in
 * ISslClientEvents.
 */
using System;

namespace norviNor {
  internal interface IPacketEvents {
    void FireError(int errorCode,String Description);
    /// <summary>
    /// The payload appears twice, as the String data and as the byte[] messageB with its own len.
    /// Nothing in the signature keeps the two consistent.
    /// </summary>
    void FirePacketIn(int protocol,String ipVersion,int optionType,String fragment,String sourceAddress,String destinationAddress,String data,bool more,byte[] messageB,String tag,int len);
    void FireConnected(String address,int port,int statusCode,String Description);
    void FireDisconnected(String address,int port,int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireSSLServerAuthentication(String address,int port,byte[] certEncoded,String certSubject,String certIssuer,String status,bool[] accept);
    void FireSSLClientAuthentication(String address,int port,byte[] certEncoded,String certSubject,String certIssuer,String status,bool[] accept);
    void FireSSLStatus(String address,int port,String message);
  }
}
