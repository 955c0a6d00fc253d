namespace TlsHandshake {
	// Absent from the shipped files; written from its callers (TftpServer's packet log): the text
	// buffer of the asynchronous engines, over the sync one.
	internal partial class TextBuffer : CertificateTools.TextBuffer {
		public TextBuffer() { }
		public void _IxH(byte[] data) { AppendBytes(data); }
		public string _3aF() { return GetText(); }
		// The setter and the clear the record classes (ObjectSummary, StorageObject) store their fields with.
		public void _kFd(string text) { SetText(text); }
		public void _KXf() { Clear(); }
	}
}
