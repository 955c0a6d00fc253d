namespace ibe160C {
    // Encoder/decoder of the engines. Formats (C): 1 Base64, 2 quoted-printable, 3 URL encoding,
    // 4 hex. Actions (KX): 1 decode, 2 encode. Data in and out as bytes (m/F, T/x) or streams (H, P).
    internal sealed class DataCodec {
        private int format = 1;
        private byte[] input = um.X;
        private byte[] result = um.X;
        private EngineStream source;
        private EngineStream target;

        public DataCodec(object owner, object context) {
        }

        /// <summary>Sets the format.</summary>
        public void C(int value) { format = value; }

        /// <summary>Sets the bytes to encode.</summary>
        public void m(byte[] data) { input = data ?? um.X; }

        /// <summary>Sets the bytes to decode.</summary>
        public void F(byte[] data) { input = data ?? um.X; }

        /// <summary>Encodes (2) or decodes (1) the bytes set.</summary>
        public void KX(int action) { result = action == 2 ? Encode(input) : Decode(input); }

        /// <summary>The encoded bytes.</summary>
        public byte[] T() { return result; }

        /// <summary>The decoded bytes.</summary>
        public byte[] x() { return result; }

        /// <summary>Sets the stream to read from.</summary>
        public void H(EngineStream stream) { source = stream; }

        /// <summary>Sets the stream to write to.</summary>
        public void P(EngineStream stream) { target = stream; }

        /// <summary>Encodes the whole source stream into the target stream.</summary>
        public void b() { target.cz(Encode(ReadAll())); }

        /// <summary>Decodes the whole source stream into the target stream.</summary>
        public void w() { target.cz(Decode(ReadAll())); }

        private byte[] ReadAll() {
            MemoryOutputStream all = new MemoryOutputStream();
            byte[] chunk = new byte[4096];
            int read;
            while ((read = source.ca(chunk)) > 0) all.Q(chunk, 0, read);
            return all.x();
        }

        private byte[] Encode(byte[] data) {
            switch (format) {
                case 1: return Pb.S(data, true);
                case 2: return Q(data);
                case 3: return Pb.DS(System.Uri.EscapeDataString(Pb.Dj(data)));
                case 4: return Pb.DS(Pb.DB(data));
            }
            throw new EdiEngineException(101, "Unsupported encoding format: " + format);
        }

        private byte[] Decode(byte[] data) {
            switch (format) {
                case 1: return Pb.U(data);
                case 2: return QDecode(data);
                case 3: return Pb.DS(System.Uri.UnescapeDataString(Pb.Dj(data)));
                case 4: return Pb.DG(Pb.Dj(data));
            }
            throw new EdiEngineException(101, "Unsupported encoding format: " + format);
        }

        /// <summary>Quoted-printable encoding of the bytes (lines of at most 76 characters).</summary>
        public static byte[] Q(byte[] data) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            int column = 0;
            for (int i = 0; i < data.Length; i++) {
                byte b = data[i];
                if (b == 13 && i + 1 < data.Length && data[i + 1] == 10) { text.Append("\r\n"); i++; column = 0; continue; }
                string piece = (b >= 33 && b <= 126 && b != 61) || (b == 32 && i + 1 < data.Length && data[i + 1] != 13) ? ((char)b).ToString() : "=" + b.ToString("X2");
                if (column + piece.Length > 75) { text.Append("=\r\n"); column = 0; }
                text.Append(piece);
                column += piece.Length;
            }
            return Pb.DS(text.ToString());
        }

        private static byte[] QDecode(byte[] data) {
            ByteBuffer output = new ByteBuffer();
            for (int i = 0; i < data.Length; i++) {
                if (data[i] == '=' && i + 2 < data.Length) {
                    if (data[i + 1] == 13 && data[i + 2] == 10) { i += 2; continue; }
                    output.i(System.Convert.ToByte(Pb.Dj(new byte[] { data[i + 1], data[i + 2] }), 16));
                    i += 2;
                } else output.i(data[i]);
            }
            return output.S();
        }
    }
}
