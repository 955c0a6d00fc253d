namespace ibe160C {
    // Growable byte buffer of the engines; text goes in and out with the buffer's character set.
    internal sealed class ByteBuffer {
        private static readonly System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding(28591);
        private byte[] data = new byte[256];
        private int count;
        private string charset;

        public ByteBuffer() {
        }

        public ByteBuffer(byte[] bytes) { d(bytes); }

        /// <summary>A buffer holding the text, one byte a character.</summary>
        public ByteBuffer(string text) { d(Pb.DS(text)); }

        public ByteBuffer(byte[] bytes, int offset, int length) { w(bytes, offset, length); }

        private System.Text.Encoding Encoding() {
            return string.IsNullOrEmpty(charset) ? Latin1 : System.Text.Encoding.GetEncoding(charset);
        }

        private void Room(int extra) {
            if (count + extra <= data.Length) return;
            byte[] bigger = new byte[System.Math.Max(data.Length * 2, count + extra)];
            System.Buffer.BlockCopy(data, 0, bigger, 0, count);
            data = bigger;
        }

        /// <summary>Appends length bytes from offset.</summary>
        public void w(byte[] bytes, int offset, int length) {
            if (bytes == null || length <= 0) return;
            Room(length);
            System.Buffer.BlockCopy(bytes, offset, data, count, length);
            count += length;
        }

        /// <summary>Appends the bytes from start up to (not including) end.</summary>
        public void o(byte[] bytes, int start, int end) { w(bytes, start, end - start); }

        /// <summary>Appends bytes.</summary>
        public ByteBuffer d(byte[] bytes) { if (bytes != null) w(bytes, 0, bytes.Length); return this; }
        /// <summary>Appends the number as count bytes, big-endian.</summary>
        public void m(int value, int count) { for (int n = count - 1; n >= 0; n--) i((value >> (8 * n)) & 0xff); }

        /// <summary>Replaces the content by bytes.</summary>
        public void P(byte[] bytes) { count = 0; d(bytes); }

        /// <summary>Appends one byte.</summary>
        public void i(byte value) { Room(1); data[count++] = value; }

        /// <summary>Appends one byte.</summary>
        public void i(int value) { i((byte)value); }

        /// <summary>Appends one byte.</summary>
        public void U(byte value) { i(value); }

        /// <summary>Number of bytes held.</summary>
        public int U() { return count; }

        /// <summary>Byte at index.</summary>
        public byte KP(int index) { return data[index]; }

        /// <summary>Empties the buffer.</summary>
        public void x() { count = 0; }

        /// <summary>Cuts the buffer to length bytes.</summary>
        public void C(int length) { if (length < count) count = length; }

        /// <summary>A copy of the bytes held.</summary>
        public byte[] S() { return e(0, count); }

        /// <summary>Copy of the bytes from start up to (not including) end.</summary>
        public byte[] e(int start, int end) {
            byte[] copy = new byte[end - start];
            System.Buffer.BlockCopy(data, start, copy, 0, copy.Length);
            return copy;
        }

        /// <summary>Copy of the bytes from start to the end.</summary>
        public byte[] Kj(int start) { return e(start, count); }

        /// <summary>The bytes from start up to end as text, one byte a character.</summary>
        public string T(int start, int end) { return Pb.Dj(e(start, end)); }

        /// <summary>First position of pattern, -1 when absent.</summary>
        public int KK(byte[] pattern) { return IndexOf(data, count, pattern); }

        /// <summary>Whether the buffer starts with pattern.</summary>
        public bool KX(byte[] pattern) { return count >= pattern.Length && IndexOf(data, pattern.Length, pattern) == 0; }

        /// <summary>Sets the character set of the text in the buffer.</summary>
        public void K(string charset) { this.charset = charset; }

        /// <summary>The bytes as text in the buffer's character set.</summary>
        public string K() { return Encoding().GetString(data, 0, count); }

        /// <summary>The bytes as text, one character a byte.</summary>
        public string j() { return Latin1.GetString(data, 0, count); }

        /// <summary>Replaces the content by text.</summary>
        public void j(string text) { P(Encoding().GetBytes(text ?? "")); }

        /// <summary>Appends text.</summary>
        public void y(string text) { d(Encoding().GetBytes(text ?? "")); }

        /// <summary>First position of pattern in bytes, -1 when absent.</summary>
        public static int d(byte[] bytes, byte[] pattern) { return IndexOf(bytes, bytes.Length, pattern); }

        /// <summary>Whether bytes start with pattern.</summary>
        public static bool n(byte[] bytes, byte[] pattern) { return bytes.Length >= pattern.Length && IndexOf(bytes, pattern.Length, pattern) == 0; }

        /// <summary>Whether both hold the same bytes.</summary>
        public static bool G(byte[] a, byte[] b) { return Pb.fx(a, b); }

        private static int IndexOf(byte[] bytes, int length, byte[] pattern) {
            for (int i = 0; i + pattern.Length <= length; i++) {
                int k = 0;
                while (k < pattern.Length && bytes[i + k] == pattern[k]) k++;
                if (k == pattern.Length) return i;
            }
            return -1;
        }
    }
}
