using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace FtpClient {
	/// <summary>What the XML parser reports to its owner (the engine that parses a response).</summary>
	internal interface IMimeMessage {
		void FireCharacters(string text);
		void FireStartPrefixMapping(string prefix, string uri);
		void FireEndPrefixMapping(string prefix);
		void FireIgnorableWhitespace(string text);
		void FireEvalEntity(string entity, string[] value);
		void FireStartElement(string uri, string localName, string qualifiedName, bool isEmpty);
		void FireEndElement(string uri, string localName, string qualifiedName, bool isEmpty);
		void FireXmlDeclaration(string text);
		void FireComment(string text);
		void FireSpecialSection(string sectionId, string text);
		void FireDocType(string text);
		void FireError(int code, string description);
	}

	/// <summary>The namespace declarations in scope, one scope per open element (the document's first).</summary>
	internal sealed class NamespaceStack {
		private readonly List<List<XmlNamespace>> scopes = new List<List<XmlNamespace>>();

		public void Clear() { scopes.Clear(); }
		public void PushScope() { scopes.Add(new List<XmlNamespace>()); }
		public void PopScope() { if (scopes.Count > 0) scopes.RemoveAt(scopes.Count - 1); }
		public IList<XmlNamespace> CurrentScope() { return scopes.Count > 0 ? scopes[scopes.Count - 1] : null; }

		public void Add(XmlNamespace ns) {
			if (scopes.Count == 0) PushScope();
			scopes[scopes.Count - 1].Add(ns);
		}

		/// <summary>The innermost declaration of the prefix, or null.</summary>
		public XmlNamespace Find(string prefix) {
			if (prefix == null) prefix = "";
			for (int i = scopes.Count - 1; i >= 0; i--) {
				foreach (XmlNamespace ns in scopes[i]) if (prefix.Equals(ns.GetPrefix())) return ns;
			}
			return null;
		}
	}

	/// <summary>Element and attribute names, each kept once.</summary>
	internal sealed class NameTable {
		private readonly Dictionary<string, string> names = new Dictionary<string, string>();

		public string Get(StringBuilder text, int start, int end) {
			if (end <= start) return "";
			string name = text.ToString(start, end - start);
			string known;
			if (names.TryGetValue(name, out known)) return known;
			names[name] = name;
			return name;
		}
	}

	internal sealed class PatternMatcher {
		private readonly Regex regex;
		public PatternMatcher(string pattern) { regex = new Regex(pattern); }
		public PatternMatch Match(string text) { return new PatternMatch(regex.Match(text)); }
	}

	internal sealed class PatternMatch {
		private Match match;
		public PatternMatch(Match match) { this.match = match; }
		public bool Found() { return match.Success; }
		public string Group(int index) { return match.Groups[index].Value; }
		public bool NextMatch() { match = match.NextMatch(); return match.Success; }
	}
}
