namespace ibe160C {
    // XML writer of the engines: declaration, elements (declaring their namespace), attributes,
    // raw XML, written to a stream.
    internal sealed class XmlDocumentWriter {
        private EngineStream output;
        private System.Text.StringBuilder xml = new System.Text.StringBuilder();
        private System.Collections.Generic.Stack<string> open = new System.Collections.Generic.Stack<string>();
        private System.Collections.Generic.Stack<System.Collections.Generic.HashSet<string>> declared = new System.Collections.Generic.Stack<System.Collections.Generic.HashSet<string>>();
        private bool tagOpen;
        private string charset = "utf-8";
        private string indent = "";
        private byte[] document = um.X;

        public XmlDocumentWriter(object owner, object context) {
        }

        /// <summary>Sets the character set the XML is written in ("" keeps UTF-8).</summary>
        public void K(string value) { if (!string.IsNullOrEmpty(value)) charset = value; }

        /// <summary>Sets the indent text ("" for none).</summary>
        public void x(string value) { indent = value ?? ""; }

        /// <summary>Sets the stream to write to.</summary>
        public void m(EngineStream stream) { output = stream; xml.Length = 0; open.Clear(); declared.Clear(); tagOpen = false; }

        /// <summary>Writes the XML declaration.</summary>
        public void D(string version, bool withEncoding, bool standalone) {
            xml.Append("<?xml version=\"").Append(version).Append('"');
            if (withEncoding) xml.Append(" encoding=\"").Append(charset).Append('"');
            if (standalone) xml.Append(" standalone=\"yes\"");
            xml.Append("?>");
        }

        private void CloseTag() {
            if (tagOpen) { xml.Append('>'); tagOpen = false; }
        }

        private bool Declared(string prefix) {
            foreach (System.Collections.Generic.HashSet<string> scope in declared) if (scope.Contains(prefix)) return true;
            return false;
        }

        /// <summary>Starts an element; its prefix is declared for the namespace when not declared yet.</summary>
        public void T(string name, string ns) {
            CloseTag();
            xml.Append('<').Append(name);
            System.Collections.Generic.HashSet<string> scope = new System.Collections.Generic.HashSet<string>();
            int colon = name.IndexOf(':');
            string prefix = colon < 0 ? "" : name.Substring(0, colon);
            if (!string.IsNullOrEmpty(ns) && !Declared(prefix)) {
                xml.Append(prefix.Length == 0 ? " xmlns" : " xmlns:" + prefix).Append("=\"").Append(System.Security.SecurityElement.Escape(ns)).Append('"');
                scope.Add(prefix);
            }
            declared.Push(scope);
            open.Push(name);
            tagOpen = true;
        }

        /// <summary>Writes an attribute of the element just started.</summary>
        public void W(string name, string ns, string value) {
            if (!tagOpen) throw new EdiEngineException(104, "No element is open for the attribute " + name + ".");
            int colon = name.IndexOf(':');
            string prefix = colon < 0 ? "" : name.Substring(0, colon);
            if (prefix == "xmlns") declared.Peek().Add(name.Substring(colon + 1));
            else if (!string.IsNullOrEmpty(ns) && prefix.Length > 0 && !Declared(prefix)) {
                xml.Append(" xmlns:").Append(prefix).Append("=\"").Append(System.Security.SecurityElement.Escape(ns)).Append('"');
                declared.Peek().Add(prefix);
            }
            xml.Append(' ').Append(name).Append("=\"").Append(System.Security.SecurityElement.Escape(value ?? "")).Append('"');
        }

        /// <summary>Writes raw XML into the open element.</summary>
        public void U(string raw) {
            CloseTag();
            xml.Append(raw);
        }

        /// <summary>Writes text into the open element.</summary>
        public void G(string text) {
            CloseTag();
            xml.Append(System.Security.SecurityElement.Escape(text ?? ""));
        }

        /// <summary>Writes an element holding the text.</summary>
        public void M(string name, string ns, string text) {
            T(name, ns);
            G(text);
            C();
        }

        /// <summary>Closes the elements still open.</summary>
        public void P() {
            while (open.Count > 0) C();
        }

        /// <summary>The document last ended with H().</summary>
        public byte[] F() {
            return document;
        }

        /// <summary>Ends the open element.</summary>
        public void C() {
            string name = open.Pop();
            declared.Pop();
            if (tagOpen) { xml.Append("/>"); tagOpen = false; }
            else xml.Append("</").Append(name).Append('>');
        }

        /// <summary>Ends the document: closes open elements and writes it out.</summary>
        public void H() {
            while (open.Count > 0) C();
            document = Kb.b(xml.ToString(), charset);
            if (output != null) output.cz(document);
            xml.Length = 0;
        }
    }
}
