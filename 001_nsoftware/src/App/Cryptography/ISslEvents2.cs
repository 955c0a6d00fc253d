/*
 * Base TLS callbacks: a status message, and server certificate checks with encoded certificate,
 * subject, issuer, status and a writable bool array.
 */
namespace App.Cryptography{
public interface ISslEvents2{void FireSSLStatus(string message);void FireSSLServerAuthentication(byte[] certEncoded ,string certSubject ,string certIssuer ,string status
,bool[] accept );}}
