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

        /// <summary>Number of bytes held.</summary>
        public int H() {
            return (int)data.Length;
        }
    }
}
