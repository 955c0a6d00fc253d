namespace ibe160C {
    // Events an MLLP engine (MllpClientEngine) raises on the component that owns it.
    internal interface Iur {
        void FireAckIn(bool accepted);
        void FireAckOut(bool[] accept);
        void FireConnected(int statusCode, string description);
        void FireConnectionStatus(string connectionEvent, int statusCode, string description);
        void FireDisconnected(int statusCode, string description);
        void FireEndTransfer();
        void FireError(int errorCode, string description);
        void FireLog(int logLevel, string message, string logType);
        void FireStartTransfer();
        void FireTransfer(long bytesTransferred, byte[] data);
    }
}
