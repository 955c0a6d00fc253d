namespace ibe160C {
    // One XML element: name, attributes (bbs, of XmlAttributeNode), text, child elements, and where it stands in
    // the source text (bbv start tag, bbx content start, bby content end, bbw end).
    internal sealed class XmlElementNode {
        private string name;
        private EngineArrayList children = new EngineArrayList();
        private XmlElementNode parent;
        private string path = "";

        /// <summary>The element's text.</summary>
        public string bbu = "";

        /// <summary>Attributes (XmlAttributeNode).</summary>
        public EngineArrayList bbs = new EngineArrayList();
        /// <summary>Namespace declarations on the element (XmlNamespaceDeclaration).</summary>
        public EngineArrayList bbt = new EngineArrayList();
        public int bbv, bbw, bbx, bby;

        public XmlElementNode(string name) {
            this.name = name ?? "";
        }

        /// <summary>An element with its parent, prefix, local name, namespace, name, attributes, children and source offsets.</summary>
        public XmlElementNode(XmlElementNode parent, string prefix, string localName, string ns, string name, EngineArrayList attributes, EngineArrayList children, int start, int end) {
            this.name = name ?? localName ?? "";
            if (attributes != null) bbs = attributes;
            if (!string.IsNullOrEmpty(prefix) && !string.IsNullOrEmpty(ns)) bbt.Add(new XmlNamespaceDeclaration(prefix, ns));
            bbv = start;
            bbw = end;
            if (children != null) foreach (object child in children) y((XmlElementNode)child);
            if (parent != null) parent.y(this);
        }

        /// <summary>The name without its prefix.</summary>
        public static string Local(string name) {
            int colon = name.IndexOf(':');
            return colon < 0 ? name : name.Substring(colon + 1);
        }

        /// <summary>The element's name as written.</summary>
        public string j() { return name; }

        /// <summary>The element's text.</summary>
        public string QX() { return bbu; }

        /// <summary>Sets the element's text.</summary>
        public void QX(string value) { bbu = value ?? ""; }

        /// <summary>Number of child elements.</summary>
        public int T() { return children.j(); }

        /// <summary>Child element i; null when there is none.</summary>
        public XmlElementNode d(int i) { return i >= 0 && i < children.j() ? (XmlElementNode)children.q(i) : null; }

        /// <summary>The first child element with the local name; null when none.</summary>
        public XmlElementNode v(string localName) {
            for (int i = 0; i < children.j(); i++) if (((XmlElementNode)children.q(i)).q(localName)) return (XmlElementNode)children.q(i);
            return null;
        }

        /// <summary>Whether the element's local name (or whole name) is the one given.</summary>
        public bool q(string localName) { return name == localName || Local(name) == localName; }

        /// <summary>Appends a child element.</summary>
        public void y(XmlElementNode child) {
            if (child == null) return;
            child.parent = this;
            child.path = path + "/" + Local(child.name) + "[" + (Count(Local(child.name)) + 1) + "]";
            children.Add(child);
        }

        private int Count(string localName) {
            int count = 0;
            for (int i = 0; i < children.j(); i++) if (((XmlElementNode)children.q(i)).q(localName)) count++;
            return count;
        }

        /// <summary>The element's local name.</summary>
        public string o() { return Local(name); }

        /// <summary>The first child element; null when none.</summary>
        public XmlElementNode m() { return d(0); }

        /// <summary>The next sibling element; null when none.</summary>
        public XmlElementNode H() {
            if (parent == null) return null;
            int index = parent.children.IndexOf(this);
            return parent.d(index + 1);
        }

        /// <summary>The element at the relative path of local names ("a/b"); null when none.</summary>
        public XmlElementNode K(string path) {
            return H(new OJ(path, "/"));
        }

        /// <summary>The element at the relative path the tokenizer gives; null when none.</summary>
        public XmlElementNode H(OJ path) {
            XmlElementNode node = this;
            while (node != null && path.K()) node = node.v(path.H());
            return node;
        }

        /// <summary>The parent element; null for the root.</summary>
        public XmlElementNode l() { return parent; }

        /// <summary>The element's path from the root ("/Envelope[1]/Header[1]").</summary>
        public string v() { return path; }

        /// <summary>Sets the element's path (the root's).</summary>
        internal void Path(string value) { path = value; }

        /// <summary>The element's namespace prefix.</summary>
        public string n() {
            int colon = name.IndexOf(':');
            return colon < 0 ? "" : name.Substring(0, colon);
        }

        /// <summary>The element's namespace URI (declared on it or an ancestor).</summary>
        public string A() {
            string prefix = n();
            for (XmlElementNode node = this; node != null; node = node.parent) {
                for (int i = 0; i < node.bbt.j(); i++) if (((XmlNamespaceDeclaration)node.bbt.q(i)).S() == prefix) return ((XmlNamespaceDeclaration)node.bbt.q(i)).x();
            }
            return "";
        }

        /// <summary>Value of the attribute with the local name; null when absent.</summary>
        public string Attribute(string localName) {
            for (int i = 0; i < bbs.j(); i++) if (((XmlAttributeNode)bbs.q(i)).l(localName)) return ((XmlAttributeNode)bbs.q(i)).G();
            return null;
        }

        /// <summary>The element written as XML.</summary>
        public string Xml() {
            System.Text.StringBuilder xml = new System.Text.StringBuilder();
            xml.Append('<').Append(name);
            for (int i = 0; i < bbt.j(); i++) {
                XmlNamespaceDeclaration ns = (XmlNamespaceDeclaration)bbt.q(i);
                xml.Append(ns.S().Length == 0 ? " xmlns" : " xmlns:" + ns.S()).Append("=\"").Append(System.Security.SecurityElement.Escape(ns.x())).Append('"');
            }
            for (int i = 0; i < bbs.j(); i++) xml.Append(' ').Append(((XmlAttributeNode)bbs.q(i)).v()).Append("=\"").Append(System.Security.SecurityElement.Escape(((XmlAttributeNode)bbs.q(i)).G())).Append('"');
            if (children.j() == 0 && bbu.Length == 0) return xml.Append("/>").ToString();
            xml.Append('>').Append(System.Security.SecurityElement.Escape(bbu));
            for (int i = 0; i < children.j(); i++) xml.Append(((XmlElementNode)children.q(i)).Xml());
            return xml.Append("</").Append(name).Append('>').ToString();
        }
    }
}
