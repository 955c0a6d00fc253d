namespace ibe160C {
    // A file or folder path of the engines.
    internal sealed class FilePath {
        private string path;

        public FilePath(string path) {
            this.path = path;
        }

        public FilePath(string folder, string name) {
            this.path = System.IO.Path.Combine(folder ?? "", name);
        }

        /// <summary>Folder separator as text.</summary>
        public static string o() { return System.IO.Path.DirectorySeparatorChar.ToString(); }

        /// <summary>Folder separator.</summary>
        public static char wu() { return System.IO.Path.DirectorySeparatorChar; }

        /// <summary>Creates a new empty temporary file in the folder (the system's when none is given).</summary>
        public static FilePath A(string folder) {
            if (string.IsNullOrEmpty(folder)) return new FilePath(System.IO.Path.GetTempFileName());
            string file = System.IO.Path.Combine(folder, "tmp" + System.Guid.NewGuid().ToString("N") + ".tmp");
            System.IO.File.WriteAllBytes(file, um.X);
            return new FilePath(file);
        }

        /// <summary>Creates a new empty file prefix*.suffix in the system's temporary folder.</summary>
        public static FilePath o(string prefix, string suffix) {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), prefix + System.Guid.NewGuid().ToString("N") + "." + suffix);
            System.IO.File.WriteAllBytes(file, um.X);
            return new FilePath(file);
        }

        /// <summary>The path as given.</summary>
        public string ww() { return path; }

        /// <summary>The folder the path is in.</summary>
        public string w() { return System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)); }

        /// <summary>The full path.</summary>
        public string wv() { return System.IO.Path.GetFullPath(path); }

        /// <summary>The last part of the path.</summary>
        public string j() { return System.IO.Path.GetFileName(path); }

        /// <summary>Whether a file is there.</summary>
        public bool v() { return System.IO.File.Exists(path); }

        /// <summary>Whether a folder is there.</summary>
        public bool wf() { return System.IO.Directory.Exists(path); }

        /// <summary>Whether a folder is there.</summary>
        public bool wP() { return System.IO.Directory.Exists(path); }

        /// <summary>Length of the file.</summary>
        public long b() { return v() ? new System.IO.FileInfo(path).Length : 0L; }

        /// <summary>Deletes the file or empty folder; whether it was deleted.</summary>
        public bool P() {
            try {
                if (v()) { System.IO.File.Delete(path); return true; }
                if (wf()) { System.IO.Directory.Delete(path); return true; }
            } catch (System.Exception) {
            }
            return false;
        }

        /// <summary>Creates the folder (and its parents); whether it is there now.</summary>
        public bool wc() {
            try { System.IO.Directory.CreateDirectory(path); } catch (System.Exception) { return false; }
            return wf();
        }

        /// <summary>Creates the file when it is not there; whether it was created.</summary>
        public bool wX() {
            if (v()) return false;
            try { using (new System.IO.FileStream(path, System.IO.FileMode.CreateNew)) { } } catch (System.Exception) { return false; }
            return true;
        }

        /// <summary>Names of the entries in the folder.</summary>
        public string[] wE() {
            if (!wf()) return new string[0];
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            foreach (string entry in System.IO.Directory.GetFileSystemEntries(path)) names.Add(System.IO.Path.GetFileName(entry));
            return names.ToArray();
        }

        /// <summary>The files of the folder.</summary>
        public FilePath[] wQ() {
            string[] files = System.IO.Directory.Exists(path) ? System.IO.Directory.GetFiles(path) : new string[0];
            FilePath[] entries = new FilePath[files.Length];
            for (int i = 0; i < files.Length; i++) entries[i] = new FilePath(files[i]);
            return entries;
        }

        public override string ToString() { return path; }
    }
}
