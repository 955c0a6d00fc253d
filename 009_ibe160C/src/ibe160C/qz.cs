namespace ibe160C {
    // One configuration request "Name", "Name=Value", "Name[index]" or "Name[index]=Value" handed
    // to an engine's cs(qz).
    internal sealed class qz {
        private string name;
        private string value;
        private int index = -1;
        private bool query;

        public qz(string setting) {
            int eq = setting.IndexOf('=');
            query = eq < 0;
            name = (query ? setting : setting.Substring(0, eq)).Trim();
            value = query ? null : setting.Substring(eq + 1);
            int open = name.IndexOf('[');
            if (open >= 0 && name.EndsWith("]")) {
                index = int.Parse(name.Substring(open + 1, name.Length - open - 2).Trim());
                name = name.Substring(0, open).Trim();
            }
        }

        /// <summary>The setting's name.</summary>
        public string N() {
            return name;
        }

        /// <summary>Whether the setting is the one named (case-insensitive).</summary>
        public bool w(string setting) {
            return string.Equals(name, setting, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the value is read (no "=" given).</summary>
        public bool r() {
            return query;
        }

        /// <summary>The value given.</summary>
        public string j() {
            return value;
        }

        /// <summary>The value given, without surrounding blanks.</summary>
        public string U() {
            return value == null ? null : value.Trim();
        }

        /// <summary>The value as a number.</summary>
        public int m() {
            try {
                return int.Parse(value.Trim());
            } catch (System.Exception) {
                throw new EdiEngineException(101, "Invalid value for " + name + ": " + value);
            }
        }

        /// <summary>The value as a boolean ("true"/"1" or "false"/"0").</summary>
        public bool x() {
            string v = value == null ? "" : value.Trim().ToLower();
            if (v == "true" || v == "1") return true;
            if (v == "false" || v == "0") return false;
            throw new EdiEngineException(101, "Invalid value for " + name + ": " + value);
        }

        /// <summary>The index given in brackets, -1 when none.</summary>
        public int v() {
            return index;
        }
    
        /// <summary>The setting as given.</summary>
        public string G() { return value == null ? name : name + "=" + value; }
    }
}
