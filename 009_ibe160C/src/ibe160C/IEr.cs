namespace ibe160C {
    // Content buffer of a message part: written through T(), read back through d() (kept in
    // memory, or read from the file it was made from).
    internal sealed class IEr {
        private string folder = "";
        private string path = "";
        private MemoryOutputStream written;
        private byte[] content;

        public IEr(string path) {
            this.path = path ?? "";
        }

        public IEr(string folder, string name) {
            this.folder = folder ?? "";
        }

        /// <summary>Sets the folder for temporary files.</summary>
        public void K(string value) { folder = value ?? ""; }

        /// <summary>Ends writing: what was written becomes the content.</summary>
        public void K() {
            if (written != null) {
                content = written.x();
                written = null;
            }
        }

        private byte[] Content() {
            K();
            if (content == null && path.Length > 0 && System.IO.File.Exists(path)) content = System.IO.File.ReadAllBytes(path);
            return content ?? um.X;
        }

        /// <summary>The number of bytes held.</summary>
        public long C() { return Content().Length; }

        /// <summary>Whether the buffer holds nothing.</summary>
        public bool H() { return Content().Length == 0; }

        /// <summary>A stream to write the content to (appended to what is held).</summary>
        public EngineStream T() {
            if (written == null) {
                byte[] held = Content();
                written = new MemoryOutputStream();
                written.Q(held, 0, held.Length);
                content = null;
                path = "";
            }
            return written;
        }

        /// <summary>A stream that reads the content.</summary>
        public EngineStream d() { return new MemoryInputStream(Content()); }

        /// <summary>Empties the buffer (a stream open for writing stays open, emptied).</summary>
        public void m() { content = um.X; path = ""; if (written != null) written.b.SetLength(0); }

        /// <summary>Replaces the content.</summary>
        public void S(byte[] data) { written = null; content = data ?? um.X; path = ""; }

        /// <summary>Copies the content into the byte buffer.</summary>
        public void x(ByteBuffer target) { target.d(Content()); }

        /// <summary>Releases the buffer.</summary>
        public void F() { written = null; content = null; }
    }
}
