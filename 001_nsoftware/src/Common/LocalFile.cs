using System.IO;

namespace Common {
	// The file handle the asynchronous engines name Common.LocalFile: Asn1Support.ExpiryInfo with the
	// directory and validity tests, the path accessors and the stream opener they call.
	internal class LocalFile : Asn1Support.ExpiryInfo {
		public LocalFile(string path) : base(path) {}

		public string _Maf() { return GetPath(); }
		public string _1XF() { return GetPath(); }
		public long _wvc { get { return Length; } }
		public bool IsDirectory() { return Directory.Exists(GetPath()); }
		// A path the file system accepts (it can be made absolute).
		public bool IsValid() {
			try { Path.GetFullPath(GetPath()); return true; }
			catch (System.Exception) { return false; }
		}
		public static FileStream _Rzc(string fileName, FileMode mode, FileAccess access, FileShare share) {
			return new FileStream(fileName, mode, access, share);
		}
	}
}
