namespace ibe160C {
    // Receiver of the encrypted content octets a CMS parser (xY) finds.
    internal interface PE {
        void f(byte[] data, int offset, int count);
    }
}
