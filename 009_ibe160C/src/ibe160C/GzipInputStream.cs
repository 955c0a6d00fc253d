namespace ibe160C {
    // Gzip input stream (RFC 1952): reads the header, then inflates the data of one member.
    internal sealed class GzipInputStream : EngineStream {
        private EngineStream source;
        private System.IO.Compression.DeflateStream inflater;

        public GzipInputStream(EngineStream source) {
            this.source = source;
        }

        /// <summary>Reads and checks the header; a name given must be the file name it carries ("" takes any).</summary>
        public void F(string name) {
            if (inflater != null) return;
            int[] fixedPart = new int[10];
            for (int i = 0; i < fixedPart.Length; i++) fixedPart[i] = Next();
            if (fixedPart[0] != 0x1F || fixedPart[1] != 0x8B || fixedPart[2] != 8) throw new EdiEngineException(102, "Bad GZIP header.");
            int flags = fixedPart[3];
            if ((flags & 4) != 0) {
                int length = Next() | (Next() << 8);
                for (int i = 0; i < length; i++) Next();
            }
            string fileName = (flags & 8) != 0 ? Zero() : "";
            if ((flags & 16) != 0) Zero();
            if ((flags & 2) != 0) { Next(); Next(); }
            if (!Pb.Dp(name) && name != fileName) throw new EdiEngineException(102, "The GZIP data holds " + fileName + ", not " + name + ".");
            inflater = new System.IO.Compression.DeflateStream(source, System.IO.Compression.CompressionMode.Decompress, true);
        }

        private int Next() {
            int value = source.Ep();
            if (value < 0) throw new EdiEngineException(102, "The GZIP data ends early.");
            return value;
        }

        private string Zero() {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int c = Next(); c != 0; c = Next()) text.Append((char)c);
            return text.ToString();
        }

        public override int Ep() {
            byte[] one = new byte[1];
            return k(one, 0, 1) <= 0 ? -1 : one[0];
        }

        public override int k(byte[] d, int a, int l) {
            F("");
            try {
                int count = inflater.Read(d, a, l);
                return count == 0 && l > 0 ? -1 : count;
            } catch (System.IO.InvalidDataException ex) {
                throw new EdiEngineException(ex, 102, "Bad GZIP data: " + ex.Message);
            }
        }

        public override void EV() {
            if (inflater != null) inflater.Dispose();
            source.EV();
        }
    }
}
