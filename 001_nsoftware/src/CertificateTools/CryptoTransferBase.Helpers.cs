using System;
using System.Globalization;
using Asn1Support;

namespace CertificateTools {
	// The members CryptoTransferBase and its S3 subclasses (NavigatorBase, S3ClientBase) call as their
	// own and that no base declares, written from those callers: error codes, string comparisons, the
	// stream/response state of the HTTP engine and the component's Config/DoEvents names.
	internal abstract partial class CryptoTransferBase {
		protected internal const int _GRD = ErrorFileAccess;      // writing the output file failed
		protected internal const int _5Nb = ErrorFileAccess;      // the output file could not be created
		protected internal const int _MRb = ErrorMissingValue;    // neither a file nor data to encrypt/decrypt
		protected internal const int _K9f = ErrorStreamAccess;    // writing the output stream failed
		protected internal const int _NWA = 301;                  // the transfer was interrupted
		protected internal const string DebugLogCategory = "Debug";

		protected internal bool _63E() { return GetCloseStreamAfterTransfer(); }
		protected internal void _v5E(int size) { SetInBufferSize(size); }
		protected internal void _LMC() { CheckPendingException(); }
		// 2 while the response body is read (the HTTP engine's response state 3); the chunk state is 2
		// when that body has no length (chunked).
		protected internal int GetState() { return responseState == 3 ? 2 : 0; }
		protected internal int GetChunkState() { return _Aw[1]._rNA < 0 ? 2 : 0; }

		// Method and header names compare without case; object keys compare exactly.
		protected internal static int _fVC(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
		protected internal static int _wPA(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
		protected internal static int CompareStrings(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
		protected internal int CompareNoCase(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
		protected internal static int ComparePrefix(string prefix, string text, int count) { return string.Compare(prefix, 0, text, 0, count, StringComparison.OrdinalIgnoreCase); }
		protected internal static int CompareText(string a, string b) { return string.CompareOrdinal(a, b); }
		protected internal static int StringLength(string s) { return s == null ? 0 : s.Length; }
		protected internal int GetLength(string s) { return StringLength(s); }
		protected internal static long ParseLong(string s) {
			long n;
			return long.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
		}

		public string ApplyConfig(string configuration) { return Config(configuration); }
		public void ProcessEvents() { DoEvents(); }
	}
}
