namespace ibe160C {
    // Events the AS1 engine (As1SenderEngine) raises on the As1sender component.
    internal interface IuY {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireEndTransfer();
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FirePITrail(int direction, string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string message);
        void FireStartTransfer();
        void FireTransfer(long bytesTransferred);
    }
}
