namespace ibe160C {
    // Input file stream of the engines.
    internal sealed class FileInputStream : EngineStream {
        public FileInputStream(string path) : base(new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read)) {
        }

        public FileInputStream(FilePath file) : this(file.ww()) {
        }
    }
}
