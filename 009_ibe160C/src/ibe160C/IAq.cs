namespace ibe160C {
    // Receiver of the log lines of the XML signature code.
    internal interface IAq {
        void T(string message, int level);
    }
}
