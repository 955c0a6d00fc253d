/*
 * Classifies one path segment. A segment that begins with '[' and has a later ']' is an array
 * index (kind 1). Any other segment is an object member (kind 0) in a multi-part path, or a plain
 * name (kind 2).
 */
using System;

namespace ipw240P {
	internal sealed class JsonPathPart : euQ {
		// Utility
		private string name = "";
		private int kind = 5;

		public JsonPathPart(string text, bool nested) {
			name = text;
			kind = GetKind(text, nested);
		}
		public string GetName () {
			return name;
		}

		public bool IsArray () {
			return kind == 1;
		}

		public bool IsObject () {
			return kind == 0;
		}

		private static int GetKind (string text, bool nested) {
			if (!euT.JD(text) && text[0] == '[') {
				int close = text.IndexOf(']');
				if (close > 0)
					return 1;
			}
			return ((nested) ? 0 : 2);
		}
	}
}
