namespace ibe160C {
    // Output file stream of the engines: creates (or replaces, or appends to) the named file.
    internal sealed class KE : EngineStream {
        public KE(string path) : this(path, false) {
        }

        public KE(string path, bool append) : base(new System.IO.FileStream(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write)) {
        }

        /// <summary>Writes text, one byte a character.</summary>
        public void cz(string text) {
            cz(Pb.DS(text));
        }

        public KE(OE file) : this(file.ww(), false) {
        }

        public KE(OE file, bool append) : this(file.ww(), append) {
        }
    }
}
