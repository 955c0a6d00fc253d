namespace ibe160C {
    // String builder of the engines.
    internal sealed class TextBuilder {
        private System.Text.StringBuilder text;

        public TextBuilder() { text = new System.Text.StringBuilder(); }

        public TextBuilder(int capacity) { text = new System.Text.StringBuilder(capacity); }

        public TextBuilder(string initial) { text = new System.Text.StringBuilder(initial); }

        /// <summary>Appends text.</summary>
        public TextBuilder hg(string value) { text.Append(value); return this; }

        /// <summary>Appends a character.</summary>
        public TextBuilder hg(char value) { text.Append(value); return this; }

        /// <summary>Appends the text of an object.</summary>
        public TextBuilder hg(object value) { text.Append(value); return this; }

        /// <summary>The text built.</summary>
        public string H() { return text.ToString(); }

        /// <summary>Sets the length (0 empties the builder).</summary>
        public void H(int length) { text.Length = length; }

        /// <summary>Length of the text.</summary>
        public int U() { return text.Length; }

        public override string ToString() { return text.ToString(); }
    
        /// <summary>Position of value in the text, -1 when absent.</summary>
        public int T(string value) { return text.ToString().IndexOf(value, System.StringComparison.Ordinal); }

        /// <summary>Character at index.</summary>
        public char K(int index) { return text[index]; }
    }
}
