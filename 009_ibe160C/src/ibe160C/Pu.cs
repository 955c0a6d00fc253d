namespace ibe160C {
    // Events the FTP client (FtpEngine) raises on its owner (the Ftp component, the AS3 engine).
    internal interface Pu {
        void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
        void FireEndTransfer(int direction);
        void FireError(int code, string description);
        void FirePITrail(int direction, string message);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}
