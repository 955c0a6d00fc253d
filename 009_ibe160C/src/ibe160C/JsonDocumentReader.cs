namespace ibe160C {
    // JSON reader of the schema loaders: takes the text (K, in pieces), parses it under a root node
    // named "json", and finds nodes by path ("/json/Segments").
    internal sealed class JsonDocumentReader {
        private System.Text.StringBuilder text = new System.Text.StringBuilder();
        private JsonNode root;
        private JsonNode selected;
        private bool strict;

        public JsonDocumentReader(object owner, object context) {
        }

        /// <summary>Sets whether the tree is built (it always is).</summary>
        public void x(bool value) { }

        /// <summary>Sets whether the text is checked strictly.</summary>
        public void F(bool value) { strict = value; }

        /// <summary>Sets whether values are kept (they always are).</summary>
        public void C(bool value) { }

        /// <summary>Sets whether parsing stops at the first value (it never does).</summary>
        public void e(bool value) { }

        /// <summary>Takes more of the JSON text.</summary>
        public void K(string part) { text.Append(part); root = null; }

        private JsonNode Root() {
            if (root == null) {
                string source = text.ToString();
                int pos = 0;
                root = new JsonNode("json");
                Read(source, ref pos, root);
                Skip(source, ref pos);
                if (strict && pos < source.Length) throw new EdiEngineException(1044, "Invalid JSON: text after the document.");
            }
            return root;
        }

        /// <summary>The node at the path; null when none.</summary>
        public JsonNode o(string path) {
            string[] steps = (path ?? "").Trim('/').Split('/');
            JsonNode node = Root();
            for (int i = 0; i < steps.Length; i++) {
                if (i == 0 && steps[i] == "json") continue;
                node = node == null ? null : node.K(steps[i]);
            }
            return node;
        }

        /// <summary>Selects the node at the path; whether there is one.</summary>
        public bool q(string path) {
            selected = o(path);
            return selected != null;
        }

        /// <summary>Value of the selected node.</summary>
        public string x() { return selected == null ? "" : selected.o(); }

        private static void Skip(string s, ref int pos) {
            while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
        }

        // Reads one value into node (object members and array items become its children).
        private static void Read(string s, ref int pos, JsonNode node) {
            Skip(s, ref pos);
            if (pos >= s.Length) throw new EdiEngineException(1044, "Invalid JSON: unexpected end.");
            char c = s[pos];
            if (c == '{') {
                pos++;
                Skip(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return; }
                while (true) {
                    Skip(s, ref pos);
                    string name = ReadString(s, ref pos);
                    Skip(s, ref pos);
                    Expect(s, ref pos, ':');
                    JsonNode child = new JsonNode(name);
                    Read(s, ref pos, child);
                    node.Add(child);
                    Skip(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, '}');
                    return;
                }
            }
            if (c == '[') {
                pos++;
                Skip(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return; }
                while (true) {
                    JsonNode item = new JsonNode(node.j());
                    Read(s, ref pos, item);
                    node.Add(item);
                    Skip(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    Expect(s, ref pos, ']');
                    return;
                }
            }
            if (c == '"') { node.Value(ReadString(s, ref pos)); return; }
            int start = pos;
            while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0) pos++;
            string literal = s.Substring(start, pos - start);
            if (literal.Length == 0) throw new EdiEngineException(1044, "Invalid JSON at " + start + ".");
            node.Value(literal == "null" ? "" : literal);
        }

        private static void Expect(string s, ref int pos, char c) {
            if (pos >= s.Length || s[pos] != c) throw new EdiEngineException(1044, "Invalid JSON: '" + c + "' expected at " + pos + ".");
            pos++;
        }

        private static string ReadString(string s, ref int pos) {
            Expect(s, ref pos, '"');
            System.Text.StringBuilder value = new System.Text.StringBuilder();
            while (pos < s.Length && s[pos] != '"') {
                char c = s[pos++];
                if (c == '\\' && pos < s.Length) {
                    char e = s[pos++];
                    switch (e) {
                        case 'n': value.Append('\n'); break;
                        case 'r': value.Append('\r'); break;
                        case 't': value.Append('\t'); break;
                        case 'b': value.Append('\b'); break;
                        case 'f': value.Append('\f'); break;
                        case 'u': value.Append((char)System.Convert.ToInt32(s.Substring(pos, 4), 16)); pos += 4; break;
                        default: value.Append(e); break;
                    }
                } else value.Append(c);
            }
            Expect(s, ref pos, '"');
            return value.ToString();
        }
    }
}
