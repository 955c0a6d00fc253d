namespace ibe160C {
    // One parameter of a MIME header value (name=value after a ';').
    internal sealed class MimeHeaderParameter {
        private string name;
        private string value;

        public MimeHeaderParameter(string name, string value) {
            this.name = name;
            this.value = value;
        }

        /// <summary>Whether the parameter has the name (case ignored).</summary>
        public bool b(string name) { return Pb.fq(this.name, name); }

        /// <summary>The parameter's value, quotes removed.</summary>
        public string S() { return value; }

        /// <summary>Parameters of a header value: the part before the first ';' is skipped.</summary>
        public static EngineArrayList v(string headerValue) {
            EngineArrayList parameters = new EngineArrayList();
            if (headerValue == null) return parameters;
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            System.Text.StringBuilder current = new System.Text.StringBuilder();
            bool quoted = false;
            foreach (char c in headerValue) {
                if (c == '"') quoted = !quoted;
                if (c == ';' && !quoted) { parts.Add(current.ToString()); current.Length = 0; continue; }
                current.Append(c);
            }
            parts.Add(current.ToString());
            for (int i = 0; i < parts.Count; i++) {
                int eq = parts[i].IndexOf('=');
                if (eq <= 0) continue;
                string value = parts[i].Substring(eq + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') value = value.Substring(1, value.Length - 2);
                parameters.Add(new MimeHeaderParameter(parts[i].Substring(0, eq).Trim(), value));
            }
            return parameters;
        }

        /// <summary>Value of the named parameter; "" when absent.</summary>
        public static string u(EngineArrayList parameters, string name) {
            for (int i = 0; i < parameters.j(); i++) {
                MimeHeaderParameter parameter = (MimeHeaderParameter)parameters.q(i);
                if (parameter.b(name)) return parameter.S();
            }
            return "";
        }
    }
}
