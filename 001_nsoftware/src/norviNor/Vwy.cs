/*
 * Declares error, response, log and secure-channel callbacks with no base contract. Its SSL
 * callback passes the certificate as a String, a length and bytes.
 */
using System;

namespace norviNor {
  internal interface Vwy {
    void FireError(int errorCode,String Description);
    void FireResponse(int popResponse,String popMessage,int bytes,String dataString,bool last);
    void FireLog(int logLevel,String message,String logType);
    void FireSSLServerAuthentication(String certEncoded,int certEncodedLen,byte[] certEncodedB,String certSubject,String certIssuer,String status,bool[] accept);
    void FireSSLStatus(String message,int type,String level);
  }
}
