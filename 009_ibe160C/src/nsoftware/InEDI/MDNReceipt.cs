namespace nsoftware.InEDI {
    /// <summary>An AS2 receipt (MDN); wraps the engine's receipt object Ilx.</summary>
    public sealed class MDNReceipt {
        private ibe160C.Ilx obj;

        internal MDNReceipt(ibe160C.Ilx obj) {
            this.obj = obj;
        }

        /// <summary>A receipt from its headers and content. With no headers given, a header block at the
        /// start of the content (ended by an empty line) is taken as the headers.</summary>
        public MDNReceipt(string mdnHeaders, byte[] mdnContent) {
            string headers = mdnHeaders ?? "";
            byte[] content = mdnContent ?? new byte[0];
            if (headers.Length == 0) {
                int separator = ibe160C.ByteBuffer.d(content, ibe160C.um.Y);
                if (separator > 0) {
                    headers = ibe160C.Pb.Dx(ibe160C.Pb.o(content, 0, separator));
                    content = ibe160C.Pb.o(content, separator + 4, content.Length - separator - 4);
                }
            }
            obj = new ibe160C.Ilx(headers, content);
        }

        internal ibe160C.Ilx Unwrap() {
            return obj;
        }
    }
}
