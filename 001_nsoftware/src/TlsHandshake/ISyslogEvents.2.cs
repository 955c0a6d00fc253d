/*
 * Callbacks for a syslog endpoint: incoming packets parsed into facility and severity codes and
 * names, timestamp, host, message and a conformance flag, with the raw packet and source address
 * and port. Connection, status and TLS callbacks each carry the remote address and port, which
 * lets a handler tell peers apart, and both server and client certificate checks get a writable
 * accept array.
 */
namespace TlsHandshake{
public interface ISyslogEvents{void FireError(int errorCode ,string description);void FirePacketIn(int facilityCode ,string facility ,int severityCode ,
string severity ,string timestamp ,string hostname ,string message ,bool conforms ,byte[] packet ,string sourceAddress ,int sourcePort);void FireConnected
(string remoteAddress ,int remotePort ,int statusCode ,string description);void FireDisconnected(string remoteAddress ,int remotePort ,int statusCode
 ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode ,string description);void FireSSLServerAuthentication(
string remoteAddress ,int remotePort ,byte[] certEncoded ,string certSubject ,string certIssuer ,string status ,bool[] accept );void FireSSLClientAuthentication
(string remoteAddress ,int remotePort ,byte[] certEncoded ,string certSubject ,string certIssuer ,string status ,bool[] accept );void FireSSLStatus
(string remoteAddress ,int remotePort ,string message);}}
