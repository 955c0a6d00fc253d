namespace ibe160C {
    // Events an AS2 sender engine (As2SenderEngine) raises on the component that owns it.
    internal interface Iuq {
        void FireConnected(int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer(int direction);
        void FireError(int errorCode, string description);
        void FireHeader(string field, string value);
        void FireLog(string logType, byte[] logMessage);
        void FireStartTransfer(int direction);
        void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
    }
}
