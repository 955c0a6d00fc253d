namespace ibe160C {
    // One XML attribute: its (qualified) name and value.
    internal sealed class XmlAttributeNode {
        private string name;
        private string value;

        public XmlAttributeNode(string name, string value) {
            this.name = name;
            this.value = value;
        }

        /// <summary>An attribute with its name, prefix, namespace and value.</summary>
        public XmlAttributeNode(string name, string prefix, string ns, string value) {
            this.name = string.IsNullOrEmpty(prefix) ? name : prefix + ":" + name;
            this.value = value;
        }

        /// <summary>The attribute's name as written.</summary>
        public string v() { return name; }

        /// <summary>The attribute's value.</summary>
        public string G() { return value; }

        /// <summary>Whether the attribute's local name (or whole name) is the one given.</summary>
        public bool l(string localName) { return name == localName || XmlElementNode.Local(name) == localName; }
    }
}
