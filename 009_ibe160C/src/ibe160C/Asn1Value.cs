namespace ibe160C {
    // One ASN.1 (BER/DER) value: tag, content bytes (primitive) or child values (constructed).
    // Read never fails on short data: it returns what is there with G false.
    internal class Asn1Value {
        /// <summary>Tag number (universal tags: 2 INTEGER, 4 OCTET STRING, 6 OID, 16 SEQUENCE, 17 SET, 30 BMPString...).</summary>
        public int ado;
        /// <summary>Tag class bits (0x00 universal, 0x80 context).</summary>
        public int tagClass;
        /// <summary>Whether the value is constructed.</summary>
        public bool constructed;
        /// <summary>Content bytes (for constructed strings, the children's bytes joined).</summary>
        public byte[] adp = um.X;
        /// <summary>Child values.</summary>
        public EngineArrayList adt = new EngineArrayList();
        /// <summary>Whether the whole value was read.</summary>
        public bool G;
        /// <summary>The OID text when the value is an OBJECT IDENTIFIER.</summary>
        public string p = "";
        /// <summary>The value's own encoding as read.</summary>
        protected internal byte[] encoding = um.X;

        public Asn1Value() {
        }

        /// <summary>A typed view of a value read: takes over its fields.</summary>
        protected Asn1Value(Asn1Value node) {
            if (node == null) return;
            ado = node.ado; tagClass = node.tagClass; constructed = node.constructed; adp = node.adp; adt = node.adt; G = node.G; p = node.p; encoding = node.encoding;
        }

        /// <summary>The value's encoding.</summary>
        public byte[] C() { return encoding; }

        /// <summary>Number of child values.</summary>
        public int m() { return adt.j(); }

        /// <summary>Child value i.</summary>
        public Asn1Value r(int i) { return (Asn1Value)adt.q(i); }

        /// <summary>Child value i; null when there is none.</summary>
        public Asn1Value At(int i) { return i < adt.j() ? (Asn1Value)adt.q(i) : null; }

        /// <summary>Reads one value at pos; pos moves past what was read.</summary>
        public static Asn1Value Read(byte[] data, ref int pos, int end) {
            Asn1Value node = new Asn1Value();
            int start = pos;
            if (pos >= end) return node;
            int first = data[pos++];
            node.tagClass = first & 0xC0;
            node.constructed = (first & 0x20) != 0;
            node.ado = first & 0x1F;
            if (node.ado == 0x1F) {
                node.ado = 0;
                while (pos < end) { int b = data[pos++]; node.ado = (node.ado << 7) | (b & 0x7F); if ((b & 0x80) == 0) break; }
            }
            if (pos >= end) { pos = end; return node; }
            int lengthByte = data[pos++];
            int length = -1;
            if (lengthByte < 0x80) length = lengthByte;
            else if (lengthByte > 0x80) {
                int count = lengthByte & 0x7F;
                if (pos + count > end) { pos = end; return node; }
                length = 0;
                for (int i = 0; i < count; i++) length = (length << 8) | data[pos++];
            }
            if (!node.constructed) {
                if (length < 0 || pos + length > end) { pos = end; return node; }
                node.adp = Pb.o(data, pos, length);
                pos += length;
                node.G = true;
            } else {
                int limit = length < 0 ? end : pos + length;
                bool truncated = limit > end;
                if (truncated) limit = end;
                bool complete = false;
                bool octets = true;
                ByteBuffer joined = new ByteBuffer();
                while (true) {
                    if (length < 0) {
                        if (pos + 1 < end && data[pos] == 0 && data[pos + 1] == 0) { pos += 2; complete = true; break; }
                        if (pos >= end) break;
                    } else if (pos >= limit) {
                        complete = !truncated;
                        break;
                    }
                    Asn1Value child = Read(data, ref pos, limit);
                    node.adt.Add(child);
                    if (!child.G) break;
                    octets = octets && child.ado == 4 && child.tagClass == 0;
                    joined.d(child.adp);
                }
                node.G = complete;
                if (octets && node.adt.j() > 0) node.adp = joined.S();
            }
            if (node.G) node.encoding = Pb.o(data, start, pos - start);
            if (node.G && node.ado == 6 && node.tagClass == 0) node.p = Oid(node.adp);
            return node;
        }

        private static string Oid(byte[] bytes) {
            if (bytes.Length == 0) return "";
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append(bytes[0] / 40).Append('.').Append(bytes[0] % 40);
            long value = 0;
            for (int i = 1; i < bytes.Length; i++) {
                value = (value << 7) | (long)(bytes[i] & 0x7F);
                if ((bytes[i] & 0x80) == 0) { text.Append('.').Append(value); value = 0; }
            }
            return text.ToString();
        }

        /// <summary>An algorithm identifier: the algorithm OID and its parameters.</summary>
        internal sealed class Alg : Asn1Value {
            public Asn1Value X;
            public Asn1Value bdf;

            public Alg(Asn1Value node) : base(node) {
                X = At(0);
                bdf = At(1);
            }
        }
    }
}
