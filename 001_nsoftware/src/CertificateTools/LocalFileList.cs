using Asn1Support;

namespace CertificateTools {
	// Absent list of local file paths of the transfer engine (CryptoTransferBase.LocalFiles), written
	// from its callers: one path set through LocalFile, or several through SetLocalFiles; the first one
	// is the file the transfer reads or writes.
	internal class LocalFileList {
		private readonly ObjectList paths = new ObjectList();

		public int GetCount() { return paths.Count; }
		public int _Ar() { return GetCount(); }
		public string GetFirstPath() { return paths.Count == 0 ? "" : (string)paths[0]; }
		public string _WdB() { return GetFirstPath(); }
		public void Clear() { paths.Clear(); }
		public void _OIC() { Clear(); }
		// A single path; an empty one leaves the list empty.
		public void _V3H(string path) {
			Clear();
			if (!string.IsNullOrEmpty(path)) paths.Add(path);
		}
		public void AddAll(LocalFileList other) { paths.AddRange(other.paths); }
		public void _BIA(LocalFileList other) {
			Clear();
			if (other != null) AddAll(other);
		}
	}
}
