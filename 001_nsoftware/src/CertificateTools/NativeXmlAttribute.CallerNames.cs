namespace CertificateTools {
	// The names the public XMLAttribute item (ItemLists.cs) calls the attribute record by: an empty
	// attribute, the getters in their other spelling, and a copy.
	internal partial class NativeXmlAttribute : System.ICloneable {
		public NativeXmlAttribute() : this("", "", "", "") { }

		public string getName() { return GetName(); }
		public string getNamespace() { return GetNamespaceUri(); }
		public string getPrefix() { return GetPrefix(); }
		public string getValue() { return GetValue(); }
		public string _ASB() { return GetName(); }
		public string _O6A() { return GetValue(); }
		public string Value { get { return GetValue(); } set { SetValue(value); } }

		public object Clone() { return new NativeXmlAttribute(name, namespaceUri, prefix, value); }
	}
}
