namespace ibe160C {
    // XML reader of the engines: parses a document (text or file) into XmlElementNode elements that keep their
    // place in the source text, and moves to elements by path: "/Root/Child", "/Root/Child[2]",
    // "/[1]" (the root), "/Root/[3]" (the third child); names match with or without prefix.
    internal class XmlDocumentReader {
        private string source = "";
        private XmlElementNode document;
        private XmlElementNode current;
        private string currentPath = "/";
        private bool keepWhitespace;
        private XmlElementNode reported;

        /// <summary>Attributes (XmlAttributeNode) of the element being reported to R.</summary>
        protected internal EngineArrayList bap = new EngineArrayList();

        /// <summary>The current element.</summary>
        public XmlElementNode c { get { return current; } }

        /// <summary>Start of an element, reported while parsing.</summary>
        public virtual void R(string nsUri, string localName, string qualifiedName, bool isEmpty) { }

        /// <summary>End of an element, reported while parsing.</summary>
        public virtual void t(string nsUri, string localName, string qualifiedName, bool isEmpty) { }

        /// <summary>Text, reported while parsing.</summary>
        public virtual void EJ(string data) { }

        /// <summary>Value of the attribute of the element being reported (or of the current element); null when absent.</summary>
        public string K(string name) {
            XmlElementNode node = reported ?? current;
            return node == null ? null : node.Attribute(name);
        }

        /// <summary>Parses the XML file at path, or the text given when no such file is there.</summary>
        public void Qt(string input) {
            if (input != null && input.IndexOf('<') < 0 && System.IO.File.Exists(input)) o(input);
            else Parse(input);
        }

        /// <summary>Parses the XML read from the stream.</summary>
        public void QQ(EngineStream input) {
            MemoryOutputStream all = new MemoryOutputStream();
            byte[] chunk = new byte[8192];
            int read;
            while ((read = input.k(chunk, 0, chunk.Length)) > 0) all.Q(chunk, 0, read);
            Parse(System.Text.Encoding.UTF8.GetString(all.x()));
        }

        /// <summary>Parses the XML read from the stream.</summary>
        public void b(EngineStream input) { QQ(input); }

        /// <summary>Writes the document to the file at path.</summary>
        public void QF(string path) {
            System.IO.File.WriteAllText(path, source);
        }

        /// <summary>The lock the header classes share.</summary>
        protected internal object adf;

        /// <summary>Length of the text (0 for null).</summary>
        protected internal int v(string text) { return text == null ? 0 : text.Length; }

        public XmlDocumentReader(object owner, object context) {
            adf = context ?? this;
        }

        /// <summary>The root element of a tree built in memory (set: the reader reads that tree).</summary>
        public XmlElementNode s {
            get { return oH(); }
            set {
                Ok();
                document = new XmlElementNode("");
                if (value != null) document.y(value);
                current = value;
                source = value == null ? "" : value.Xml();
            }
        }

        /// <summary>Puts the URI of the digest algorithm named into uri.</summary>
        public void j(string name, TextValue uri) { new XmlSecurityAlgorithms().j(name, uri); }

        /// <summary>Puts the URI of the signature algorithm named into uri.</summary>
        public void w(string name, TextValue uri) { new XmlSecurityAlgorithms().w(name, uri); }

        /// <summary>Sets whether text made only of blanks is kept.</summary>
        public void F(bool value) { keepWhitespace = value; }

        /// <summary>Sets whether the element tree is built (it always is).</summary>
        public void Qr(bool value) { }

        /// <summary>Starts over.</summary>
        public void Ok() { source = ""; document = null; current = null; currentPath = "/"; }

        /// <summary>Starts over.</summary>
        public void OQ() { Ok(); }

        /// <summary>Parses XML text.</summary>
        public void m(string xml) { Parse(xml); }

        /// <summary>Parses XML text.</summary>
        public void Qe(string xml) { Parse(xml); }

        /// <summary>Parses the XML file at path.</summary>
        public void o(string path) {
            try {
                Parse(System.IO.File.ReadAllText(path));
            } catch (System.IO.IOException ex) {
                throw new EdiEngineException(101, "Cannot read XML file: " + ex.Message);
            }
        }

        /// <summary>Part of the source text from start up to (not including) end.</summary>
        public string q(int start, int end) { return source.Substring(start, System.Math.Max(0, end - start)); }

        /// <summary>The root element; null when nothing was parsed.</summary>
        public XmlElementNode oH() { return document == null ? null : document.d(0); }

        /// <summary>Moves to the element at path.</summary>
        public void QD(string path) {
            XmlElementNode node = Find(path);
            if (node == null) throw new EdiEngineException(102, "XPath not found: " + path);
            current = node;
            currentPath = path;
        }

        /// <summary>Whether an element is at path.</summary>
        public bool QY(string path) { return Find(path) != null; }

        /// <summary>Moves to the element at path when there is one; whether there was.</summary>
        public bool QV(string path) {
            XmlElementNode node = Find(path);
            if (node == null) return false;
            current = node;
            currentPath = path;
            return true;
        }

        /// <summary>The element at path; null when none.</summary>
        public XmlElementNode QJ(string path) { return Find(path); }

        /// <summary>The current path.</summary>
        public string oJ() { return currentPath; }

        /// <summary>Name of the current element.</summary>
        public string oS() { return Current().j(); }

        /// <summary>Namespace prefix of the current element.</summary>
        public string oi() { return Current().n(); }

        /// <summary>Text of the current element.</summary>
        public string ox() { return current == null ? null : current.QX(); }

        /// <summary>Source text inside the current element.</summary>
        public string ot() { XmlElementNode node = Current(); return q(node.bbx, node.bby); }

        /// <summary>Source text of the current element.</summary>
        public string oL() { XmlElementNode node = Current(); return q(node.bbv, node.bbw); }

        /// <summary>Child elements of the current element.</summary>
        public EngineArrayList oo() {
            XmlElementNode node = Current();
            EngineArrayList list = new EngineArrayList();
            for (int i = 0; i < node.T(); i++) list.Add(node.d(i));
            return list;
        }

        /// <summary>Number of child elements of the current element.</summary>
        public int oR() { return Current().T(); }

        /// <summary>Namespace declarations of the current element (XmlNamespaceDeclaration).</summary>
        public EngineArrayList oY() { return Current().bbt; }

        /// <summary>Value of the attribute of the current element; "" when absent.</summary>
        public string H(string name) { return Current().Attribute(name) ?? ""; }

        /// <summary>Puts the text of the element at path into target ("" when absent).</summary>
        public void x(string path, TextValue target) {
            XmlElementNode node = Find(path);
            target.H(node == null ? "" : node.QX());
        }

        /// <summary>Puts the value of the attribute of the element at path into target ("" when absent).</summary>
        public void b(string path, string attribute, TextValue target) {
            XmlElementNode node = Find(path);
            target.H(node == null ? "" : node.Attribute(attribute) ?? "");
        }

        private XmlElementNode Current() {
            if (current == null) throw new EdiEngineException(102, "No current element.");
            return current;
        }

        private XmlElementNode Find(string path) {
            if (document == null || path == null) return null;
            string[] steps = path.Trim().Trim('/').Split('/');
            // A path without a leading "/" starts at the current element; ".." is its parent.
            bool relative = !path.Trim().StartsWith("/") && current != null;
            XmlElementNode node = relative ? current : document;
            if (!relative && path.Trim().Trim('/').Length == 0) return document.d(0);
            foreach (string raw in steps) {
                string step = raw.Trim();
                if (step.Length == 0) continue;
                if (step == "..") {
                    node = node.l();
                    if (node == null || node == document) return null;
                    continue;
                }
                string name = step;
                int index = 1;
                int open = step.IndexOf('[');
                string attribute = null, wanted = null;
                if (open >= 0 && step.EndsWith("]")) {
                    string inside = step.Substring(open + 1, step.Length - open - 2);
                    name = step.Substring(0, open);
                    if (inside.StartsWith("@")) {
                        int eq = inside.IndexOf('=');
                        attribute = inside.Substring(1, eq - 1);
                        wanted = inside.Substring(eq + 1).Trim('\'', '"');
                    } else index = int.Parse(inside);
                }
                XmlElementNode found = null;
                int seen = 0;
                for (int i = 0; i < node.T() && found == null; i++) {
                    XmlElementNode child = node.d(i);
                    if ((name.Length == 0 || name == "*" || child.q(name)) && (attribute == null || child.Attribute(attribute) == wanted) && ++seen == index) found = child;
                }
                if (found == null) return null;
                node = found;
            }
            return node;
        }

        private void Parse(string xml) {
            source = xml ?? "";
            document = new XmlElementNode("");
            current = null;
            currentPath = "/";
            XmlElementNode open = document;
            int pos = 0;
            int length = source.Length;
            while (pos < length) {
                int lt = source.IndexOf('<', pos);
                if (lt < 0) lt = length;
                if (lt > pos && open != document) AddText(open, source.Substring(pos, lt - pos));
                if (lt >= length) break;
                if (string.CompareOrdinal(source, lt, "<!--", 0, 4) == 0) {
                    int close = source.IndexOf("-->", lt + 4);
                    pos = close < 0 ? length : close + 3;
                } else if (string.CompareOrdinal(source, lt, "<![CDATA[", 0, 9) == 0) {
                    int close = source.IndexOf("]]>", lt + 9);
                    if (close < 0) throw new EdiEngineException(103, "Unterminated CDATA section.");
                    open.QX(open.QX() + source.Substring(lt + 9, close - lt - 9));
                    pos = close + 3;
                } else if (lt + 1 < length && (source[lt + 1] == '?' || source[lt + 1] == '!')) {
                    int close = source.IndexOf('>', lt);
                    pos = close < 0 ? length : close + 1;
                } else if (lt + 1 < length && source[lt + 1] == '/') {
                    int close = source.IndexOf('>', lt);
                    if (close < 0) throw new EdiEngineException(103, "Unterminated end tag.");
                    string name = source.Substring(lt + 2, close - lt - 2).Trim();
                    if (open == document || open.j() != name) throw new EdiEngineException(103, "Mismatched end tag: " + name);
                    t(open.A(), XmlElementNode.Local(name), name, false);
                    open.bby = lt;
                    open.bbw = close + 1;
                    open = open.l() ?? document;
                    pos = close + 1;
                } else {
                    int close = TagEnd(lt);
                    bool empty = source[close - 1] == '/';
                    string inside = source.Substring(lt + 1, close - lt - (empty ? 2 : 1));
                    XmlElementNode element = ReadTag(inside);
                    element.bbv = lt;
                    element.bbx = close + 1;
                    if (open == document) {
                        if (document.T() > 0) throw new EdiEngineException(103, "More than one root element.");
                        element.Path("/" + XmlElementNode.Local(element.j()) + "[1]");
                        document.y(element);
                    } else open.y(element);
                    pos = close + 1;
                    reported = element;
                    bap = element.bbs;
                    R(element.A(), XmlElementNode.Local(element.j()), element.j(), empty);
                    reported = null;
                    if (empty) t(element.A(), XmlElementNode.Local(element.j()), element.j(), true);
                    if (empty) {
                        element.bby = element.bbx = close + 1;
                        element.bbw = close + 1;
                    } else open = element;
                }
            }
            if (open != document) throw new EdiEngineException(103, "Unclosed element: " + open.j());
            if (document.T() == 0) throw new EdiEngineException(103, "No root element.");
            current = document.d(0);
        }

        private int TagEnd(int lt) {
            char quote = '\0';
            for (int i = lt + 1; i < source.Length; i++) {
                char c = source[i];
                if (quote != '\0') { if (c == quote) quote = '\0'; }
                else if (c == '"' || c == '\'') quote = c;
                else if (c == '>') return i;
            }
            throw new EdiEngineException(103, "Unterminated start tag.");
        }

        private static XmlElementNode ReadTag(string inside) {
            int i = 0;
            while (i < inside.Length && !char.IsWhiteSpace(inside[i])) i++;
            XmlElementNode element = new XmlElementNode(inside.Substring(0, i));
            while (i < inside.Length) {
                while (i < inside.Length && char.IsWhiteSpace(inside[i])) i++;
                int eq = inside.IndexOf('=', i);
                if (eq < 0) break;
                string name = inside.Substring(i, eq - i).Trim();
                int q = eq + 1;
                while (q < inside.Length && char.IsWhiteSpace(inside[q])) q++;
                if (q >= inside.Length) break;
                char quote = inside[q];
                int end = inside.IndexOf(quote, q + 1);
                if (end < 0) throw new EdiEngineException(103, "Unterminated attribute value.");
                string value = Unescape(inside.Substring(q + 1, end - q - 1));
                if (name == "xmlns") element.bbt.Add(new XmlNamespaceDeclaration("", value));
                else if (name.StartsWith("xmlns:")) element.bbt.Add(new XmlNamespaceDeclaration(name.Substring(6), value));
                else element.bbs.Add(new XmlAttributeNode(name, value));
                i = end + 1;
            }
            return element;
        }

        private void AddText(XmlElementNode element, string text) {
            if (!keepWhitespace && text.Trim().Length == 0) return;
            EJ(Unescape(text));
            element.QX(element.QX() + Unescape(text));
        }

        private static string Unescape(string text) {
            if (text.IndexOf('&') < 0) return text;
            return System.Text.RegularExpressions.Regex.Replace(text, "&(#x[0-9a-fA-F]+|#[0-9]+|lt|gt|amp|quot|apos);", m => {
                string entity = m.Groups[1].Value;
                switch (entity) {
                    case "lt": return "<";
                    case "gt": return ">";
                    case "amp": return "&";
                    case "quot": return "\"";
                    case "apos": return "'";
                }
                int code = entity.StartsWith("#x") ? System.Convert.ToInt32(entity.Substring(2), 16) : int.Parse(entity.Substring(1));
                return char.ConvertFromUtf32(code);
            });
        }
    }
}
