namespace ibe160C {
    // Output file stream of the engines: creates (or replaces, or appends to) the named file.
    internal sealed class FileOutputStream : EngineStream {
        public FileOutputStream(string path) : this(path, false) {
        }

        public FileOutputStream(string path, bool append) : base(new System.IO.FileStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write)) {
        }

        /// <summary>Writes text, one byte a character.</summary>
        public void cz(string text) {
            cz(Pb.DS(text));
        }

        public FileOutputStream(FilePath file) : this(file.ww(), false) {
        }

        public FileOutputStream(FilePath file, bool append) : this(file.ww(), append) {
        }
    }
}
