using System;

namespace CertificateTools {
	// Absent string tokenizer, written from its callers: splits a text on a separator string and hands the
	// parts out in order; empty parts are skipped when asked for.
	internal class FileEnumerator {
		private string[] parts = new string[0];
		private int next;
		private bool skipEmpty;

		public FileEnumerator() { }
		public FileEnumerator(string text, string separator) : this(text, separator, false) { }
		// Starts over on a new text.
		public void Start(string text, string separator) {
			parts = (text ?? "").Split(new string[] { separator }, StringSplitOptions.None);
			next = 0;
		}
		public string Next() { return NextToken(); }
		public string NextLine() { return NextToken(); }
		public void _BeF(bool value) { SetSkipEmpty(value); }
		public bool _8YI() { return HasMoreTokens(); }
		public string _rxE() { return NextToken(); }
		public FileEnumerator(string text, string separator, bool skipEmpty) {
			parts = (text ?? "").Split(new string[] { separator }, StringSplitOptions.None);
			this.skipEmpty = skipEmpty;
		}

		public void SetSkipEmpty(bool value) { skipEmpty = value; }
		private void SkipEmptyParts() { while (skipEmpty && next < parts.Length && parts[next].Length == 0) next++; }
		public bool HasMoreTokens() { SkipEmptyParts(); return next < parts.Length; }
		public bool HasNext() { return HasMoreTokens(); }
		public string NextToken() {
			SkipEmptyParts();
			if (next >= parts.Length) throw new InvalidOperationException("No more tokens.");
			return parts[next++];
		}
	}
}
