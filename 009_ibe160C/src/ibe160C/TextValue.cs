namespace ibe160C {
    // Editable text value of the engines; bytes go in and out one byte a character (ISO-8859-1).
    internal sealed class TextValue {
        private static readonly System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding(28591);
        private string text = "";

        /// <summary>Sets the text.</summary>
        public void H(string value) { text = value ?? ""; }

        /// <summary>Trims blanks from both ends.</summary>
        public void H() { text = text.Trim(); }

        /// <summary>Trims blanks from both ends.</summary>
        public void y() { text = text.Trim(); }

        /// <summary>Sets the text to that of another value.</summary>
        public void qO(TextValue other) { text = other == null ? "" : other.text; }

        /// <summary>Empties the text.</summary>
        public void C() { text = ""; }

        /// <summary>The text.</summary>
        public string x() { return text; }

        public override string ToString() { return text; }

        /// <summary>Length of the text.</summary>
        public int w() { return text.Length; }

        /// <summary>Appends text.</summary>
        public void T(string value) { text += value; }

        /// <summary>Appends a number.</summary>
        public void x(int value) { text += value.ToString(); }

        /// <summary>Appends bytes.</summary>
        public void q(byte[] data) { if (data != null) text += Latin1.GetString(data); }

        /// <summary>The text as bytes.</summary>
        public byte[] e() { return Latin1.GetBytes(text); }

        /// <summary>Sets the text to the bytes.</summary>
        public void d(byte[] data) { text = data == null ? "" : Latin1.GetString(data); }

        /// <summary>Replaces the text by its Base64-decoded bytes.</summary>
        public void o() { text = Latin1.GetString(System.Convert.FromBase64String(text.Trim())); }

        /// <summary>Keeps length characters from start.</summary>
        public void d(int start, int length) { text = text.Substring(start, System.Math.Min(length, text.Length - start)); }

        /// <summary>Drops the first count characters.</summary>
        public void v(int count) { text = count >= text.Length ? "" : text.Substring(count); }

        /// <summary>Cuts the text to length characters.</summary>
        public void qd(int length) { if (length < text.Length) text = text.Substring(0, System.Math.Max(0, length)); }

        /// <summary>Whether the text equals value.</summary>
        public bool K(string value) { return text.Equals(value); }

        /// <summary>Whether the text equals value, case ignored.</summary>
        public bool A(string value) { return string.Equals(text, value, System.StringComparison.OrdinalIgnoreCase); }

        /// <summary>Whether the text starts with value.</summary>
        public bool l(string value) { return text.StartsWith(value, System.StringComparison.Ordinal); }

        /// <summary>Whether the text ends with value.</summary>
        public bool n(string value) { return text.EndsWith(value, System.StringComparison.Ordinal); }

        /// <summary>Last position of value, -1 when absent.</summary>
        public int Z(string value) { return text.LastIndexOf(value, System.StringComparison.Ordinal); }

        /// <summary>Position of value from start, -1 when absent.</summary>
        public int k(string value, int start) { return start >= text.Length ? -1 : text.IndexOf(value, start, System.StringComparison.Ordinal); }

        /// <summary>Replaces every placeholder by value.</summary>
        public void Y(string placeholder, string value) { text = text.Replace(placeholder, value); }
    
        /// <summary>Appends the first count bytes.</summary>
        public void g(byte[] data, int count) { q(Pb.o(data, 0, System.Math.Min(count, data.Length))); }
    }
}
