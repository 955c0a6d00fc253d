namespace ibe160C {
    // Splits a text at any of the delimiter characters (empty parts skipped); set up with U.
    internal sealed class Jb {
        private string[] parts = new string[0];
        private int next;

        public Jb() {
        }

        public Jb(string text, string delimiters) {
            U(text, delimiters);
        }

        /// <summary>Starts splitting text at the delimiters.</summary>
        public void U(string text, string delimiters) {
            parts = (text ?? "").Split(delimiters.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
            next = 0;
        }

        /// <summary>Whether a part is left.</summary>
        public bool T() { return next < parts.Length; }

        /// <summary>The next part.</summary>
        public string F() { return parts[next++]; }
    
        public Jb(string text, string delimiters, bool returnDelimiters) : this(text, delimiters) {
        }

        /// <summary>The next part.</summary>
        public string S() { return F(); }
    }
}
