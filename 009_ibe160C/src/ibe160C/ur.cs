namespace ibe160C {
    // Growable byte buffer.
    internal sealed class ur {
        private System.IO.MemoryStream data = new System.IO.MemoryStream();

        /// <summary>The bytes held.</summary>
        public byte[] m() {
            return data.ToArray();
        }

        /// <summary>Empties the buffer.</summary>
        public void F() {
            data.SetLength(0);
        }

        /// <summary>Appends bytes.</summary>
        public void b(byte[] bytes) {
            data.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Replaces the bytes held.</summary>
        public void v(byte[] bytes) {
            F();
            b(bytes);
        }

        /// <summary>Sets the number of bytes held (new bytes are zero).</summary>
        public void C(int length) {
            data.SetLength(length);
        }

        /// <summary>Number of bytes held.</summary>
        public int H() {
            return (int)data.Length;
        }
    }
}
