using System.IO;

namespace MibParsing
{
    /// <summary>A file path: its folder, name and whether it exists; opens file streams.</summary>
    internal sealed class FileProbe
    {
        private readonly string path;

        internal FileProbe(string path) { this.path = path; }

        /// <summary>Folder part of the path ("" when there is none).</summary>
        internal string T() { return Path.GetDirectoryName(path) ?? ""; }
        internal string J() { return Path.GetFileName(path); }
        internal bool U() { return File.Exists(path); }
        internal static string Q() { return Path.DirectorySeparatorChar.ToString(); }

        internal static Stream E(string path, FileMode mode, FileAccess access, FileShare share) { return new FileStream(path, mode, access, share); }
        internal static Stream Open(string path, FileMode mode, FileAccess access, FileShare share) { return new FileStream(path, mode, access, share); }
    }
}
