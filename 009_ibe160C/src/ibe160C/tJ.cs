namespace ibe160C {
    // Receiver of the bytes a decryptor produces.
    internal interface tJ {
        void Y(byte[] data, int offset, int length, bool last);
    }
}
