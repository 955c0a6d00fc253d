namespace ibe160C {
    // Regular expression of the schema loaders.
    internal sealed class wh {
        private System.Text.RegularExpressions.Regex regex;

        public wh(string pattern) {
            regex = new System.Text.RegularExpressions.Regex(pattern);
        }

        /// <summary>Matches the whole text.</summary>
        public wm T(string text) {
            System.Text.RegularExpressions.Match match = regex.Match(text ?? "");
            return new wm(match.Success && match.Index == 0 && match.Length == (text ?? "").Length ? match : null);
        }
    }
}
