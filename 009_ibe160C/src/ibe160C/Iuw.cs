namespace ibe160C {
    // Events an AS2 receiver engine (As2ReceiverEngine) raises on the component that owns it.
    internal interface Iuw {
        void FireCEMRequest(string requestId, string sender);
        void FireCEMResponse(string requestId, string sender);
        void FireEDIDataInfo(string name, string detail, bool[] isDuplicate);
        void FireError(int errorCode, string description);
        void FireLog(string logType, byte[] logMessage);
        void FireRecipientInfo(string issuer, string serialNumber, string algorithm);
        void FireSignerCertInfo(string issuer, string serialNumber);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string message);
    }
}
