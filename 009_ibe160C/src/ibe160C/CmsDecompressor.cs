namespace ibe160C {
    // Decompressor of CMS compressed-data (RFC 3274, zlib): takes the entity's body, and when it
    // ends hands the decompressed content to the decoder (before or after the signature check).
    internal sealed class CmsDecompressor {
        private tC decoder;
        private string headers;
        private bool afterVerify;
        private ByteBuffer body = new ByteBuffer();

        public CmsDecompressor(tC decoder, string headers, bool afterVerify) {
            this.decoder = decoder;
            this.headers = headers ?? "";
            this.afterVerify = afterVerify;
        }

        /// <summary>Takes body bytes.</summary>
        public void A(byte[] d, int s, int len) { body.w(d, s, len); }

        /// <summary>Decompresses the body taken and passes the content on.</summary>
        public void w() {
            byte[] data = body.S();
            if (headers.ToLower().Contains("content-transfer-encoding: base64") || (data.Length > 0 && data[0] != 0x30 && tC.K(data, 0, data.Length))) data = Pb.U(data);
            int pos = 0;
            Asn1Value root = Asn1Value.Read(data, ref pos, data.Length);
            Asn1Value compressed = root.At(1) == null ? null : root.At(1).At(0);
            Asn1Value encapsulated = compressed == null ? null : compressed.At(2);
            Asn1Value octets = encapsulated == null || encapsulated.At(1) == null ? null : encapsulated.At(1).At(0) ?? encapsulated.At(1);
            if (!root.G || octets == null) throw new tr(195, "Unable to decompress message: invalid compressed data.");
            byte[] zlib = octets.adp;
            if (zlib.Length < 2) throw new tr(195, "Unable to decompress message: no data.");
            dv inflater = new dv();
            inflater.T(zlib, 2, zlib.Length - 2);
            byte[] content = new byte[inflater.S()];
            inflater.o(content, 0, content.Length);
            if (afterVerify) decoder.B(content, 0, content.Length, true);
            else decoder.N(content, 0, content.Length, true);
        }
    }
}
