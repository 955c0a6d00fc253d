namespace ibe160C {
    // Splits a text at any of the delimiter characters (empty parts skipped).
    internal sealed class OJ {
        private string[] parts;
        private int next;

        public OJ(string text, string delimiters) {
            parts = (text ?? "").Split(delimiters.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>Whether a part is left.</summary>
        public bool K() { return next < parts.Length; }

        /// <summary>The next part.</summary>
        public string H() { return parts[next++]; }
    }
}
