using System;

namespace CertificateTools {
	// Absent XML name record, written from its callers: prefix, local name and namespace URI of an element
	// or attribute, its qualified name ("prefix:local"), a value and a base URI. ElementNode copies it
	// before a change (copy on write).
	internal class NameData {
		public string Prefix = "";
		public string LocalName = "";
		public string NamespaceUri = "";
		public string BaseUri = "";
		private string value;

		public NameData() { }
		public NameData(NameData other) {
			if (other == null) return;
			Prefix = other.Prefix; LocalName = other.LocalName; NamespaceUri = other.NamespaceUri; BaseUri = other.BaseUri; value = other.value;
		}
		// A qualified name as written, "prefix:local" or "local".
		public NameData(string qualifiedName) {
			int colon = qualifiedName.IndexOf(':');
			Prefix = colon > 0 ? qualifiedName.Substring(0, colon) : "";
			LocalName = colon > 0 ? qualifiedName.Substring(colon + 1) : qualifiedName;
		}
		public NameData(string prefix, string localName, string namespaceUri) : this(prefix, localName, namespaceUri, "") { }
		public NameData(string prefix, string localName, string namespaceUri, string baseUri) {
			Prefix = prefix ?? ""; LocalName = localName ?? ""; NamespaceUri = namespaceUri ?? ""; BaseUri = baseUri ?? "";
		}

		public string QualifiedName { get { return Prefix.Length > 0 ? Prefix + ":" + LocalName : LocalName; } }
		public string Name { get { return QualifiedName; } }
		// The value defaults to the local name.
		public string Value { get { return value ?? LocalName; } set { this.value = value; } }
		public string GetNamespaceUri() { return NamespaceUri; }
		public void SetNamespaceUri(string uri) { NamespaceUri = uri ?? ""; }
		public void SetPrefix(string prefix) { Prefix = prefix ?? ""; }
		// A name matches the qualified or the local name, or "URI/local" (the form an XPath step "p:local"
		// takes once its prefix is resolved).
		public bool Matches(string name, bool ignoreCase) {
			StringComparison c = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			return string.Equals(name, QualifiedName, c) || string.Equals(name, LocalName, c)
				|| (NamespaceUri.Length > 0 && string.Equals(name, (NamespaceUri.EndsWith("/", StringComparison.Ordinal) ? NamespaceUri : NamespaceUri + "/") + LocalName, c));
		}
	}
}
