namespace ibe160C {
    // MIME header block: parses "Name: value" lines (with folded continuations) into HeaderField fields and
    // writes them back.
    internal sealed class MimeHeaders {
        private string text = "";
        private EngineArrayList fields = new EngineArrayList();

        /// <summary>Sets the header text to parse.</summary>
        public void m(string headers) { text = headers ?? ""; }

        /// <summary>Parses the header text.</summary>
        public void K() { fields.Clear(); F(fields, text); }

        /// <summary>Number of fields parsed.</summary>
        public int x() { return fields.j(); }

        /// <summary>Name of field i.</summary>
        public string F(int i) { return ((HeaderField)fields.q(i)).v(); }

        /// <summary>Value of field i.</summary>
        public string H(int i) { return ((HeaderField)fields.q(i)).C(); }

        /// <summary>Parses header text into fields, added to the list.</summary>
        public static void F(EngineArrayList list, string headers) {
            string[] errors = new string[1];
            v(list, headers, errors);
        }

        /// <summary>Parses header text into fields, added to the list; errors[0] tells of a line that is no field.</summary>
        public static void v(EngineArrayList list, string headers, string[] errors) {
            HeaderField last = null;
            foreach (string line in (headers ?? "").Replace("\r\n", "\n").Split('\n')) {
                if (line.Length == 0) continue;
                if ((line[0] == ' ' || line[0] == '\t') && last != null) {
                    last.w(last.C() + " " + line.Trim());
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon <= 0) {
                    if (errors != null && errors[0] == null) errors[0] = "Invalid header line: " + line;
                    continue;
                }
                last = new HeaderField(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
                list.Add(last);
            }
        }

        /// <summary>The first field with the name; null when absent.</summary>
        public static HeaderField P(EngineArrayList list, string name) {
            for (int i = 0; i < list.j(); i++) {
                HeaderField field = (HeaderField)list.q(i);
                if (Pb.fq(field.v(), name)) return field;
            }
            return null;
        }

        /// <summary>Value of the first field with the name; "" when absent.</summary>
        public static string d(EngineArrayList list, string name) {
            HeaderField field = P(list, name);
            return field == null ? "" : field.C();
        }

        /// <summary>Whether a field with the name is in the list.</summary>
        public static bool G(EngineArrayList list, string name) { return P(list, name) != null; }

        /// <summary>The fields as header text, each line ended by CRLF.</summary>
        public static string G(EngineArrayList list) {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < list.j(); i++) {
                HeaderField field = (HeaderField)list.q(i);
                text.Append(field.v()).Append(": ").Append(field.C()).Append("\r\n");
            }
            return text.ToString();
        }

        /// <summary>The field name of a header line ("Name: value").</summary>
        public static string P(string line) {
            int colon = line.IndexOf(':');
            return colon < 0 ? "" : line.Substring(0, colon).Trim();
        }

        /// <summary>The value of a header line ("Name: value").</summary>
        public static string C(string line) {
            int colon = line.IndexOf(':');
            return colon < 0 ? "" : line.Substring(colon + 1);
        }

        /// <summary>A header value unfolded and trimmed.</summary>
        public static string T(string value) {
            return value == null ? "" : value.Replace("\r\n", "").Replace("\n", "").Trim();
        }
    }
}
