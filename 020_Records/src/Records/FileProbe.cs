namespace Records {
using System.IO;

// Written from its callers (absent from the repo): a path's parts and existence. GetDirectory() is the directory,
// GetFileName() the file name, Exists() whether the file exists, GetSeparator() the directory separator;
// PathConstants.Separator is the same separator.
internal sealed class FileProbe {
	private string path;

	public FileProbe(string path) { this.path = path; }

	public string GetDirectory() { return Path.GetDirectoryName(Path.GetFullPath(path)); }
	public string GetFileName() { return Path.GetFileName(path); }
	public bool Exists() { return File.Exists(path); }
	public static string GetSeparator() { return PathConstants.Separator; }
}

internal static class PathConstants {
	public static readonly string Separator = Path.DirectorySeparatorChar.ToString();
}
}
