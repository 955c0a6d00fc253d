namespace Records {
using System.IO;

// Written from its callers (absent from the repo): a path's parts and existence. B() is the directory, X() the file
// name, M() whether the file exists, U() the directory separator; PathConstants.k is the same separator.
internal sealed class FileProbe {
	private string path;

	public FileProbe(string path) { this.path = path; }

	public string B() { return Path.GetDirectoryName(Path.GetFullPath(path)); }
	public string X() { return Path.GetFileName(path); }
	public bool M() { return File.Exists(path); }
	public static string U() { return PathConstants.k; }
}

internal static class PathConstants {
	public static readonly string k = Path.DirectorySeparatorChar.ToString();
}
}
