using System.Collections.Generic;
using System.Text;

namespace CertificateTools {
	// Absent name table of the XML parser, written from its callers: returns one shared string for each
	// distinct name read from the input buffer.
	internal class NameAtomizer {
		private readonly Dictionary<string, string> names = new Dictionary<string, string>();

		public string GetName(StringBuilder buffer, int start, int end) {
			string s = buffer.ToString(start, end - start);
			string shared;
			if (names.TryGetValue(s, out shared)) return shared;
			names[s] = s;
			return s;
		}
	}
}
