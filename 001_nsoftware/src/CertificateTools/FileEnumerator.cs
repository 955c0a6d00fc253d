using System;

namespace CertificateTools {
	// Absent string tokenizer, written from its callers: splits a text on a separator string and hands the
	// parts out in order; empty parts are skipped when asked for.
	internal class FileEnumerator {
		private readonly string[] parts;
		private int next;
		private bool skipEmpty;

		public FileEnumerator(string text, string separator) : this(text, separator, false) { }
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
