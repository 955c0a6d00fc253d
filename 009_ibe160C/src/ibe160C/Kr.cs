namespace ibe160C {
    // application/pkcs7-mime compressed-data (RFC 3274): the headers and content of the source,
    // zlib-compressed inside a CMS CompressedData.
    internal sealed class Kr : ClPull {
        private EngineStream source;
        private string headers;

        public Kr(EngineStream source, string headers) {
            this.source = source;
            this.headers = headers ?? "";
        }

        protected override byte[] Make() {
            ByteBuffer entity = new ByteBuffer(Pb.DS(headers));
            entity.d(ReadAll(source));
            byte[] plain = entity.S();
            System.IO.MemoryStream zlib = new System.IO.MemoryStream();
            zlib.WriteByte(0x78);
            zlib.WriteByte(0x9C);
            using (System.IO.Compression.DeflateStream deflate = new System.IO.Compression.DeflateStream(zlib, System.IO.Compression.CompressionMode.Compress, true)) {
                deflate.Write(plain, 0, plain.Length);
            }
            uint a = 1, b = 0;
            foreach (byte x in plain) { a = (a + x) % 65521; b = (b + a) % 65521; }
            uint adler = (b << 16) | a;
            zlib.WriteByte((byte)(adler >> 24)); zlib.WriteByte((byte)(adler >> 16)); zlib.WriteByte((byte)(adler >> 8)); zlib.WriteByte((byte)adler);
            byte[] data = Der(0x06, Pb.G(new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01 }));
            byte[] encapsulated = Der(0x30, Join(data, Der(0xA0, Der(0x04, zlib.ToArray()))));
            byte[] zlibAlg = Der(0x30, Der(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x03, 0x08 }));
            byte[] compressed = Der(0x30, Join(Der(0x02, new byte[] { 0 }), Join(zlibAlg, encapsulated)));
            byte[] type = Der(0x06, new byte[] { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x01, 0x09 });
            return Der(0x30, Join(type, Der(0xA0, compressed)));
        }

        private static byte[] Join(byte[] a, byte[] b) {
            ByteBuffer both = new ByteBuffer(a);
            both.d(b);
            return both.S();
        }

        /// <summary>DER encoding of one value: tag, length, content.</summary>
        private static byte[] Der(int tag, byte[] content) {
            ByteBuffer value = new ByteBuffer();
            value.i(tag);
            int length = content.Length;
            if (length < 0x80) value.i(length);
            else {
                byte[] bytes = Pb.n(length);
                int skip = 0;
                while (bytes[skip] == 0) skip++;
                value.i(0x80 | (4 - skip));
                value.w(bytes, skip, 4 - skip);
            }
            value.d(content);
            return value.S();
        }
    }
}
