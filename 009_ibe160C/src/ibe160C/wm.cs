namespace ibe160C {
    // Result of a wh match.
    internal sealed class wm {
        private System.Text.RegularExpressions.Match match;

        public wm(System.Text.RegularExpressions.Match match) {
            this.match = match;
        }

        /// <summary>Whether the text matched.</summary>
        public bool e() { return match != null; }

        /// <summary>Text of group i.</summary>
        public string T(int i) { return match == null ? "" : match.Groups[i].Value; }
    }
}
