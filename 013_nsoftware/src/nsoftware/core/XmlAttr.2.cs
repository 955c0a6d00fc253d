/*
 * Holds one XML attribute's local name, namespace URI, prefix and value, and renders it as
 * prefix:name="value" text. Equals accepts either a name string, checked through MatchesName, or
 * another XmlAttr. GetHashCode and any other comparison defer to the base class.
 */
namespace nsoftware.core {
    
    
    internal class XmlAttr : ips80h5 {
        
        internal string localName;
        
        internal string namespaceUri;
        
        internal string prefix;
        
        internal string value;
        
        public XmlAttr(string localName, string namespaceUri, string prefix, string value) {
            this.localName = localName;
            this.namespaceUri = namespaceUri;
            this.prefix = prefix;
            this.value = value;
        }
        
        /// <summary>
        /// Empty strings rather than null let MatchesName, Equals and ToString read every field
        /// without null checks.
        /// </summary>
        public XmlAttr() {
            this.localName = "";
            this.namespaceUri = "";
            this.prefix = "";
            this.value = "";
        }
        
        public string GetLocalName() {
            return this.localName;
        }
        
        public string GetNamespaceUri() {
            return this.namespaceUri;
        }
        
        public string GetPrefix() {
            return this.prefix;
        }
        
        public string GetValue() {
            return this.value;
        }
        
        /// <summary>
        /// A colon after the first character means a qualified name. For example, "x:id" matches
        /// only prefix "x" with local name "id", while "id" matches that local name under any
        /// prefix.
        /// </summary>
        public bool MatchesName(string name) {
            if ((name.IndexOf(":") > 0)) {
                return name.Equals(this.prefix + ":" + this.localName);
            }
            return name.Equals(this.localName);
        }
        
        public override bool Equals(object o) {
            if ((o is string)) {
                return this.MatchesName(((string)(o)));
            }
            else
                if ((o is XmlAttr)) {
                XmlAttr r;
                r = ((XmlAttr)(o));
                // Prefix and value are ignored, so two attributes with different prefixes for the
                // same URI and local name compare equal.
                return this.namespaceUri.Equals(r.namespaceUri) && this.localName.Equals(r.localName);
            }
            else {
                return base.Equals(o);
            }
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        public override string ToString() {
            global::nsoftware.core.j2cs.ips80k r;
            System.Object[] u;
            char s;
            r = new global::nsoftware.core.j2cs.ips80k();
            if ((this.prefix.Length > 0)) {
                r.a(this.prefix + ":");
            }
            // A value containing a double quote is wrapped in single quotes: a"b becomes 'a"b'.
            s = this.value.IndexOf("\"") >= 0?'\'':'\"';
            u = new System.Object[] {
                    this.localName,
                    "=",
                    s,
                    this.value,
                    s};
            r.a(System.String.Concat(u));
            return r.a();
        }
        
        public override object Clone() {
            // All fields are immutable strings, so the shallow copy shares nothing that could
            // change.
            return this.MemberwiseClone();
        }
    }
}
