namespace ibe160C {
    // One XML namespace declaration: prefix and URI.
    internal sealed class XmlNamespaceDeclaration {
        private string prefix;
        private string uri;

        public XmlNamespaceDeclaration(string prefix, string uri) {
            this.prefix = prefix;
            this.uri = uri;
        }

        /// <summary>The prefix ("" for the default namespace).</summary>
        public string S() { return prefix; }

        /// <summary>The namespace URI.</summary>
        public string x() { return uri; }
    }
}
