using System.Collections.Generic;

namespace Asn1Support {
	// Absent tokenizer of the runtime helpers, written from its callers: splits a text at any of the
	// delimiter chars (white space by default); with returnDelimiters the delimiters come back as tokens.
	internal class StringTokenizer {
		private readonly List<string> tokens = new List<string>();
		private int next;

		public StringTokenizer(string text) : this(text, " \t\n\r\f", false) { }
		public StringTokenizer(string text, string delimiters) : this(text, delimiters, false) { }
		public StringTokenizer(string text, string delimiters, bool returnDelimiters) {
			int start = 0;
			text = text ?? "";
			for (int i = 0; i <= text.Length; i++) {
				if (i == text.Length || delimiters.IndexOf(text[i]) >= 0) {
					if (i > start) tokens.Add(text.Substring(start, i - start));
					if (i < text.Length && returnDelimiters) tokens.Add(text[i].ToString());
					start = i + 1;
				}
			}
		}

		public bool HasMoreTokens() { return next < tokens.Count; }
		public bool _s2c() { return HasMoreTokens(); }
		public string NextToken() {
			if (next >= tokens.Count) throw new System.InvalidOperationException("No more tokens.");
			return tokens[next++];
		}
		public string _M3c() { return NextToken(); }
	}
}
