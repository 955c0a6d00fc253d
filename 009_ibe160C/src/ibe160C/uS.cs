namespace ibe160C {
    // List of texts.
    internal sealed class uS : System.Collections.Generic.List<string> {
        /// <summary>Empties the list.</summary>
        public void b() { Clear(); }

        /// <summary>Appends a text.</summary>
        public void e(string value) { Add(value); }
    }
}
