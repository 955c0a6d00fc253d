namespace ibe160C {
    // Receiver of the encrypted content octets a CMS parser (CmsContentInfoParser) finds.
    internal interface PE {
        void f(byte[] data, int offset, int count);
    }
}
