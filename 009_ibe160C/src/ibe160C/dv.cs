namespace ibe160C {
    // Inflater of deflate data (zlib header already skipped by the caller).
    internal sealed class dv {
        private System.IO.MemoryStream output = new System.IO.MemoryStream();

        /// <summary>Inflates length bytes of deflate data from offset.</summary>
        public void T(byte[] data, int offset, int length) {
            using (System.IO.Compression.DeflateStream inflater = new System.IO.Compression.DeflateStream(new System.IO.MemoryStream(data, offset, length), System.IO.Compression.CompressionMode.Decompress)) {
                long position = output.Position;
                output.Seek(0, System.IO.SeekOrigin.End);
                inflater.CopyTo(output);
                output.Position = position;
            }
        }

        /// <summary>Hands out up to length inflated bytes; returns the count.</summary>
        public int o(byte[] buffer, int offset, int length) {
            return output.Read(buffer, offset, length);
        }

        /// <summary>Inflated bytes not yet handed out.</summary>
        public int S() {
            return (int)(output.Length - output.Position);
        }
    }
}
