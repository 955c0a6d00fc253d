namespace ibe160C {
    // Reader that stops at a delimiter: ca() hands out the bytes before it (0 once it is reached,
    // the delimiter taken), C() all bytes up to it. With G(true) a delimiter counts only at the
    // start of a line (MIME boundaries). An empty delimiter reads to the end.
    internal sealed class wl {
        private EngineStream input;
        private byte[] delimiter;
        private bool lineStart;
        private MimeHeaderCodec codec;
        private byte[] buffer = new byte[0];
        private int position;
        private bool ended;
        private bool atDelimiter;
        private bool previousWasLineEnd = true;

        public wl(EngineStream input, byte[] delimiter) {
            this.input = input;
            this.delimiter = delimiter ?? um.X;
        }

        /// <summary>Sets the delimiter.</summary>
        public void y(byte[] value) { delimiter = value ?? um.X; atDelimiter = false; }

        /// <summary>Sets whether the delimiter counts only at the start of a line.</summary>
        public void G(bool value) { lineStart = value; }

        /// <summary>Sets the header codec of the parts read.</summary>
        public void A(MimeHeaderCodec value) { codec = value; }

        private bool Fill(int needed) {
            while (buffer.Length - position < needed && !ended) {
                byte[] chunk = new byte[8192];
                int read = input.k(chunk, 0, chunk.Length);
                if (read <= 0) { ended = true; break; }
                byte[] grown = new byte[buffer.Length - position + read];
                System.Buffer.BlockCopy(buffer, position, grown, 0, buffer.Length - position);
                System.Buffer.BlockCopy(chunk, 0, grown, buffer.Length - position, read);
                buffer = grown;
                position = 0;
            }
            return buffer.Length - position >= needed;
        }

        // Position of the delimiter from position on, -1 when not (yet) found in the buffer.
        private int Find() {
            for (int i = position; i + delimiter.Length <= buffer.Length; i++) {
                bool startOk = !lineStart || (i == position ? previousWasLineEnd : buffer[i - 1] == 10);
                if (!startOk) continue;
                int k = 0;
                while (k < delimiter.Length && buffer[i + k] == delimiter[k]) k++;
                if (k == delimiter.Length) return i;
            }
            return -1;
        }

        /// <summary>Reads bytes before the delimiter; 0 when it is reached (and taken), -1 at the end.</summary>
        public int ca(byte[] target) {
            if (delimiter.Length == 0) {
                if (!Fill(1)) return -1;
                int n = System.Math.Min(target.Length, buffer.Length - position);
                System.Buffer.BlockCopy(buffer, position, target, 0, n);
                Take(n);
                return n;
            }
            if (atDelimiter) return 0;
            Fill(delimiter.Length + target.Length);
            int found = Find();
            if (found == position) {
                Take(delimiter.Length);
                atDelimiter = true;
                return 0;
            }
            int available = buffer.Length - position;
            if (available == 0) return -1;
            int limit = found >= 0 ? found - position : (ended ? available : System.Math.Max(0, available - delimiter.Length));
            if (limit == 0 && !ended) limit = System.Math.Min(available, 1);
            int count = System.Math.Min(target.Length, limit);
            System.Buffer.BlockCopy(buffer, position, target, 0, count);
            Take(count);
            return count;
        }

        private void Take(int count) {
            if (count > 0) previousWasLineEnd = buffer[position + count - 1] == 10;
            position += count;
        }

        /// <summary>All bytes up to the delimiter (the delimiter taken).</summary>
        public byte[] C() {
            ByteBuffer all = new ByteBuffer();
            byte[] chunk = new byte[4096];
            atDelimiter = false;
            int read;
            while ((read = ca(chunk)) > 0) all.w(chunk, 0, read);
            atDelimiter = false;
            return all.S();
        }
    }
}
