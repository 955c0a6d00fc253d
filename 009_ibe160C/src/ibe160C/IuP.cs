namespace ibe160C {
    // Events the AS3 engine (As3ReceiverEngine) raises on the component that owns it: its FTP client's events.
    internal interface IuP {
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FirePITrail(int direction, string message);
        void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
        void FireSSLStatus(string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}
