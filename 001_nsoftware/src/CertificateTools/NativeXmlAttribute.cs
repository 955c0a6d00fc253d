namespace CertificateTools {
	// Absent XML attribute record, written from its callers: name, namespace URI, prefix and value.
	internal partial class NativeXmlAttribute {
		private string name;
		private string namespaceUri;
		private readonly string prefix;
		private string value;

		public NativeXmlAttribute(string name, string namespaceUri, string prefix, string value) {
			this.name = name; this.namespaceUri = namespaceUri ?? ""; this.prefix = prefix ?? ""; this.value = value ?? "";
		}

		public string GetName() { return name; }
		public string Name { get { return name; } set { name = value ?? ""; } }
		public string Prefix { get { return prefix; } }
		public string GetPrefix() { return prefix; }
		public string GetValue() { return value; }
		public string GetNamespaceUri() { return namespaceUri; }
		public void SetValue(string v) { value = v ?? ""; }
		public void SetNamespaceUri(string uri) { namespaceUri = uri ?? ""; }
		// Matches the local name or "prefix:name".
		public bool NameEquals(string n) { return n == name || (prefix.Length > 0 && n == prefix + ":" + name); }
	}
}
