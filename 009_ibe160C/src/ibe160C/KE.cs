namespace ibe160C {
    // Output file stream of the engines: creates (or replaces) the named file.
    internal sealed class KE : Cl {
        public KE(string path) : base(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write)) {
        }
    }
}
