using System;

namespace App.Transfers
{
  /// <summary>
  /// Callbacks of a certificate store session (StoreSession) to its owner: a store name while
  /// stores are listed, a certificate (with its private-key flag) while a store is listed.
  /// </summary>
  interface ICertificateSink
  {
    void i(byte[] bData, string strIssName, string strSerNum, string strDate, int nFirst, int nSecond);
    void CertificateListed(byte[] bData, string strIssName, string strSerNum, string strDate, bool hasPrivateKey);
    void i(string strFirst, int nFirst, string strSecond, int nSecond);
    void i(int nCode, string strText);
    void StoreListed(string storeName);
    void i(int nCode, string strFirst, string strSecond);
  }
}
