/*
 * Declares callbacks for certificate chains, certificate lists, key lists, store names, log lines
 * and errors. It inherits no other contract, so an implementer needs no secure-channel handlers.
 */
using System;

namespace norviNor {
  internal interface ICertificateEvents {
    void FireCertChain(byte[] encodedCert,String subject,String validFrom,String validTo,int chainLength,int chainErrorCode);
    void FireCertList(byte[] encodedCert,String subject,String validFrom,String validTo,bool hasPrivateKey);
    void FireKeyList(String subjectName,int subjectNameType,String otherName,int otherNameType);
    void FireError(int errorCode,String Description);
    void FireStoreList(String storeLocation);
    void FireLog(int logLevel,String message,String logType);
  }
}
