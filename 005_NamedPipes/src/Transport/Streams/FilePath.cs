using System.IO;

namespace Transport.Streams {
  internal class FilePath {
    public static readonly string Separator = Path.DirectorySeparatorChar.ToString();
    private string path;
    public FilePath(string a) { path = a; }
    public string GetPath() { return path; }
    public string GetName() { return Path.GetFileName(path); }
    public bool IsDirectory() { return Directory.Exists(path); }
    public bool IsValid() { return !string.IsNullOrEmpty(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0; }
    public bool RenameTo(FilePath b) {
      try { File.Move(path, b.GetPath()); return true; } catch (IOException) { return false; }
    }
  }
}
