namespace ibe160C {
  // Events an AS4 server engine (Ifz) raises on the component that owns it.
  internal interface Iuh {
    void FireError(int errorCode, string description);
    void FireLog(string logType, string logMessage);
    void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm);
    void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier);
    void FireTokebribeMexation(string tokenType, string[] userInfo, string tokenData, bool[] accept);
  }
}
