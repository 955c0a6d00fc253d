namespace ibe160C {
    // Message logger the S/MIME and MIME code writes its channels to.
    internal interface tz {
        bool hV();
        void J(string channel, byte[] data, int offset, int length);
        void u(string channel, byte[] data, int offset, int length);
    }
}
