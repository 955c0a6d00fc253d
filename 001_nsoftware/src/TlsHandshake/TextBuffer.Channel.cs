namespace TlsHandshake {
	// The digest challenge builder's calls (DigestAuthenticator.CreateChallenge): plain text and printf-style text.
	internal partial class TextBuffer {
		public void _YzG(string text) { Append(text); }
		public void _bzF(string format, string arg) { AppendFormat(format, new object[] { arg }); }
	}
}
