using System;
using System.IO;

namespace Asn1Support {
	// Absent file handle of the runtime helpers, written from its callers: a path with the file
	// operations the engines call (exists, create, delete, temp files, times in ms since 1970) and the
	// stream opener of FileReadStream/FileWriteStream.
	internal class ExpiryInfo {
		private readonly string path;

		public ExpiryInfo(string path) { this.path = path; }
		// The mailers' names (MimeMailer, MimeMailer2): a path joined to a directory, the full path, the parent
		// directory, a temp file (in the given directory, or the system one when it is empty).
		public ExpiryInfo(string directory, string name) { this.path = Path.Combine(directory, name); }
		public string GetFullPath() { return Path.GetFullPath(path); }
		public string _Ywg() { return GetFullPath(); }
		public string _lYe() { return Path.GetDirectoryName(Path.GetFullPath(path)); }
		public static ExpiryInfo CreateTemp(string prefix, string suffix) { return CreateTempFile(prefix, suffix); }
		public static ExpiryInfo _Qbc(string directory) { return string.IsNullOrEmpty(directory) ? CreateTempFile("ipw", "tmp") : CreateUnique(directory); }

		public string GetPath() { return path; }
		public string _3lf() { return path; }
		public string _kMC() { return path; }
		public string GetName() { return Path.GetFileName(path); }
		public string GetFileName() { return Path.GetFileName(path); }
		public bool Exists() { return File.Exists(path) || Directory.Exists(path); }
		public bool IsFile() { return File.Exists(path); }
		public static readonly string Separator = Path.DirectorySeparatorChar.ToString();
		public bool _vTA() { return Exists(); }
		// Creates the file empty (an existing one is truncated).
		public void _vd() { File.Create(path).Close(); }
		public bool _AdG() { return Delete(); }
		public long _teI() { return LastModified(); }
		// The file's size; 0 when it does not exist.
		public long Length { get { return File.Exists(path) ? new FileInfo(path).Length : 0; } }
		public long _28g { get { return Length; } }
		// Sets the modification time, in ms since 1970 (UTC).
		public void _X9b(long milliseconds) {
			File.SetLastWriteTimeUtc(path, new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(milliseconds));
		}
		// Moves the file; false when that fails. This handle keeps its path.
		public bool RenameTo(ExpiryInfo target) {
			try { File.Move(path, target.GetPath()); return true; }
			catch (IOException) { return false; }
			catch (UnauthorizedAccessException) { return false; }
		}
		// The names of the directory's files the filter accepts.
		public string[] List(IFileNameFilter filter) {
			System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
			foreach (string file in Directory.GetFiles(path)) {
				string name = Path.GetFileName(file);
				if (filter.Accept(this, name)) names.Add(name);
			}
			return names.ToArray();
		}
		// A new empty file with a unique name in the directory ("<guid>.tmp").
		public static ExpiryInfo CreateUnique(string directory) {
			string p = Path.Combine(directory, Guid.NewGuid().ToString("N") + ".tmp");
			using (new FileStream(p, FileMode.CreateNew)) { }
			return new ExpiryInfo(p);
		}
		public bool Delete() {
			if (!File.Exists(path)) return false;
			File.Delete(path);
			return true;
		}
		// Creates the file only when it does not exist yet; false when it did.
		public bool CreateNewFile() {
			try { using (new FileStream(path, FileMode.CreateNew)) { } return true; }
			catch (IOException) { return false; }
		}
		public long GetModifiedTime() { return LastModified(); }
		public long LastModified() {
			if (!File.Exists(path)) return 0;
			return (long)(File.GetLastWriteTimeUtc(path) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		}
		public static ExpiryInfo CreateTempFile(string prefix, string suffix) {
			string p = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + "." + suffix);
			using (File.Create(p)) { }
			return new ExpiryInfo(p);
		}
		public static FileStream _6mC(string fileName, FileMode mode, FileAccess access, FileShare share) {
			return new FileStream(fileName, mode, access, share);
		}
	}

	// A file name test for ExpiryInfo.List.
	internal interface IFileNameFilter {
		bool Accept(ExpiryInfo directory, string name);
	}
}
