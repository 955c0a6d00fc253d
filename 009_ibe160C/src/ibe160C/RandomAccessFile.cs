namespace ibe160C {
    // File opened for reading and writing at any position.
    internal sealed class RandomAccessFile {
        private System.IO.FileStream file;

        public RandomAccessFile(FilePath target, string mode) {
            file = new System.IO.FileStream(target.ww(), mode.IndexOf('w') >= 0 ? System.IO.FileMode.OpenOrCreate : System.IO.FileMode.Open,
                mode.IndexOf('w') >= 0 ? System.IO.FileAccess.ReadWrite : System.IO.FileAccess.Read);
        }

        /// <summary>Moves to the position.</summary>
        public void T(long position) { file.Seek(position, System.IO.SeekOrigin.Begin); }

        /// <summary>Writes length bytes of data from offset.</summary>
        public void D(byte[] data, int offset, int length) { file.Write(data, offset, length); }

        /// <summary>Closes the file.</summary>
        public void e() { file.Close(); }
    }
}
