namespace ibe160C {
    // CMS ContentInfo parser. x() parses a whole message; g() takes a message piece by piece and
    // hands the encrypted content of an EnvelopedData to the receiver once it is complete.
    internal sealed class CmsContentInfoParser {
        private PE receiver;
        private ByteBuffer buffer = new ByteBuffer();
        private bool delivered;

        /// <summary>The ContentInfo read so far.</summary>
        public Info e = new Info(null);

        /// <summary>Whether the whole message was read.</summary>
        public bool G;

        public CmsContentInfoParser() {
        }

        public CmsContentInfoParser(PE receiver) {
            this.receiver = receiver;
        }

        /// <summary>Parses a whole message.</summary>
        public void x(byte[] data) {
            buffer.P(data);
            Parse();
            if (!G) throw new EdiEngineException(193, "Invalid CMS data.");
        }

        /// <summary>Takes the next piece from offset; returns the bytes taken (all of them).</summary>
        public int g(byte[] data, int offset) {
            buffer.w(data, offset, data.Length - offset);
            Parse();
            return data.Length - offset;
        }

        private void Parse() {
            byte[] data = buffer.S();
            int pos = 0;
            Asn1Value root = Asn1Value.Read(data, ref pos, data.Length);
            e = new Info(root);
            G = root.G;
            CmsEnvelopedData enveloped = e.x as CmsEnvelopedData;
            if (enveloped != null && receiver != null && !delivered && enveloped.v != null && enveloped.v.content != null && enveloped.v.content.G) {
                delivered = true;
                byte[] octets = enveloped.v.content.adp;
                receiver.f(octets, 0, octets.Length);
            }
        }

        // ContentInfo: the content type and the content (EnvelopedData CmsEnvelopedData, SignedData CmsSignedData or a plain value).
        internal sealed class Info : Asn1Value {
            public Asn1Value type;
            public Asn1Value x;

            public Info(Asn1Value node) : base(node) {
                type = At(0);
                Asn1Value wrapped = At(1);
                Asn1Value inner = wrapped == null ? null : wrapped.At(0);
                if (inner == null) return;
                if (type.p == "1.2.840.113549.1.7.3") x = new CmsEnvelopedData(inner);
                else if (type.p == "1.2.840.113549.1.7.2") x = new CmsSignedData(inner);
                else x = inner;
            }
        }
    }
}
