using System;
using System.IO;

namespace Asn1Support {
	// Absent file handle of the runtime helpers, written from its callers: a path with the file
	// operations the engines call (exists, create, delete, temp files, times in ms since 1970) and the
	// stream opener of FileReadStream/FileWriteStream.
	internal class ExpiryInfo {
		private readonly string path;

		public ExpiryInfo(string path) { this.path = path; }

		public string GetPath() { return path; }
		public string _3lf() { return path; }
		public string _kMC() { return path; }
		public string GetName() { return Path.GetFileName(path); }
		public string GetFileName() { return Path.GetFileName(path); }
		public bool Exists() { return File.Exists(path) || Directory.Exists(path); }
		public bool IsFile() { return File.Exists(path); }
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
}
