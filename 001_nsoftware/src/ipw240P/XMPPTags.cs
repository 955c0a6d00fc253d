using System;

#pragma warning disable IDE0075 // simplify conditional
namespace ipw240p {
	// Collection of header lines, stored as name/value pairs in the order
	// they are read.  Continuation lines are joined to the line before them.
	internal sealed class XMPPTags {
		// Returns true if the argument character is a space or tab.
		private static bool isWhitespace(char c) {
			return (c == ' ') || (c == '\t');
		}

		// The argument text.
		private string text = "";

		// The parsed tags.
		private XMPPTagCollection tags = new XMPPTagCollection();

		// Construct a new XMPPTags object.
		internal XMPPTags() {
		}

		// Construct a new XMPPTags object with the argument text.
		internal XMPPTags(string t) {
			setText(t);
			parse();
		}

		// Set the text to parse from.
		public void setText(string t) {
			text = t;
		}

		// Get the number of tags stored in this XMPPTags object.
		public int getCount() {
			return tags.Count;
		}

		// Get the name value of an XMPPTag by index.
		public string getTag(int index) {
			return ((XMPPTag) tags[index]).getName();
		}

		// Get the value value of an XMPPTag by index.
		public string getValue(int index) {
			return ((XMPPTag) tags[index]).getValue();
		}

		// Parses the text set by the constructor or setText into the tags.
		public void parse() {
			parseStringArray(tags, text);
		}

		// Returns the name part of a single header line, or an empty string
		// for an empty line or a continuation line.
		internal static string getTagName(string line) {
			if(line == null || line.Length == 0 || isWhitespace(line[0])) {
				return "";
			}
			int pos = line.IndexOf(':');
			if(pos == -1) {
				pos = line.Length;
			}
			return Utils.mid(line, 0, pos);
		}

		// Returns the value part of a single header line.  An empty line or a
		// continuation line is returned whole.
		internal static string getTagValue(string line) {
			if(line == null || line.Length == 0 || isWhitespace(line[0])) {
				return Utils.tail(line, 0);
			}
			// ": " is tried before a bare colon so the single separating space is not kept in the
			// value.
			int pos = line.IndexOf(": ", StringComparison.Ordinal);
			if(pos != -1) {
				return Utils.tail(line, pos + 2);
			}
			pos = line.IndexOf(':');
			if(pos == -1) return ""; else return Utils.tail(line, pos + 1);
		}

		// Parses the text into the argument collection.
		public static void parseStringArray(XMPPTagCollection tags, string text) {
			parseStringArray(tags, text, null);
		}

		// Parses the text into the argument collection.  If records is given, an
		// invalid line is reported in its first element.
		public static void parseStringArray(XMPPTagCollection tags, string text, string[] records) {
			// The collection is cleared first, so a null or empty text leaves it empty rather than
			// keeping earlier tags.
			tags.Clear();
			if(text == null || text.Length == 0) {
				return;
			}

			int pos = 0;
			while(pos < text.Length) {
				// Build up a complete tag, including continuation lines:
				string tag = "";
				// Each pass appends the line break that the continuation line had, so a folded
				// value keeps its "\r\n" inside the tag.
				for(; pos < text.Length; tag += "\r\n") {
					int crlfpos = text.IndexOf("\r\n", pos, StringComparison.Ordinal);
					if(crlfpos == -1) {
						int temp = pos;
						pos = text.Length;
						tag += text.Substring(temp);
						break;
					}
					tag += text.Substring(pos, crlfpos - pos);
					pos = crlfpos + 2;
					// A line that starts with a space or tab continues the current tag; anything
					// else, or the end of text, ends it.
					if(pos == text.Length ||
						!isWhitespace(text[pos])) {
						break;
					}
				}

				// Blank lines produce an empty tag and are skipped without touching the
				// collection.
				if(tag.Length == 0) {
					continue;
				}

				int posColon = 0;
				bool inQuotes = false;
				// A colon inside double quotes does not end the name, so "\"a:b\": c" gives the
				// name "\"a:b\"".
				for(; posColon<tag.Length; posColon++) {
					char ch = tag[posColon];
					if(ch == '"') inQuotes = !inQuotes;
					if(ch == ':' && (!inQuotes)) {
						// We found the end of the tag name.
						break;
					}
				}

				// A line with no unquoted colon is dropped; only the last such line survives in
				// records[0].
				if(posColon >= tag.Length) {
					//TagName not found.
					if(records != null) records[0] = "Invalid header line '" + tag + "'.";
					continue;
				}

				// The post-increment moves posColon past the colon before the value's leading
				// blanks are skipped.
				string thisTag = tag.Substring(0, posColon++);
				thisTag = thisTag.Trim();

				while((posColon < tag.Length) && isWhitespace(tag[posColon])) {
					++posColon;
				}

				string attributes = tag.Substring(posColon);
				attributes = attributes.Trim();

				// An empty name reuses the previous tag, so it relies on an earlier tag already
				// being in the collection.
				if(thisTag.Length == 0) {
					// A line with an empty name replaces the value of the previous tag.
					((XMPPTag) CollectionUtils.last(tags)).setValue(attributes);
				} else {
					tags.Add(new XMPPTag(thisTag, attributes));
				}
			}
		}

		/* unparse does the reverse of parse - it takes the argument tags and constructs the
	corresponding text, which it returns. */
		public static string unparse(XMPPTagCollection tags) {
			string text = "";
			for(int i = 0; i<tags.Count; i++) {
				XMPPTag t = (XMPPTag) tags[i];
				if(t.getName().Length > 0) {
					text += t.getName() + ":";
				}
				// A tag with an empty name is written as a leading space plus value, which reads
				// back as a continuation line.
				text += " " + t.getValue() + "\r\n";
			}
			return text;
		}
		
		// Returns true if the tags contain the argument tag.
		public static bool Has(XMPPTagCollection tags, string tag) {
			for(int i = 0; i < tags.Count; i++) {
				XMPPTag t = (XMPPTag) tags[i];
				if(t.matches(tag)) {
					return true;
				}
			}
			return false;
		}

		public static XMPPTag of(XMPPTagCollection tags, string tag) {
			if(tags == null) return null;
			for(int i = 0; i<tags.Count; i++) {
				XMPPTag t = (XMPPTag) tags[i];
				if(t.matches(tag)) {
					return t;
				}
			}
			return null;
		}

		// The function takes an MIME Text and goes through each line 
		// checking for a "folded" header, then un-fold's them and returns the
		// re-constituted text.
		public static string unfoldHeaders(string text) {
			string ret = "";
			int pos = 0;
			while(pos < text.Length) {
				int crlfpos = text.IndexOf("\r\n", pos, StringComparison.Ordinal);
				if(crlfpos < 0) {
					ret += text.Substring(pos);
					pos = text.Length;
				} else {
					ret += text.Substring(pos, crlfpos - pos);
					pos = crlfpos + 2;
					// The line break is kept only when the next line starts a new header; before a
					// blank-led line it is removed, joining the two.
					if(pos < text.Length && !isWhitespace(text[pos])) {
						ret += "\r\n";
					}
				}
			}
			return ret;
		}
	} // XMPPTags
}
