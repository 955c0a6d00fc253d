namespace ibe160C {
    // Byte and string helpers of the engines.
    internal static class Pb {
        /// <summary>Copy of length bytes of data from offset.</summary>
        public static byte[] o(byte[] data, int offset, int length) {
            byte[] copy = new byte[length];
            System.Array.Copy(data, offset, copy, 0, length);
            return copy;
        }

        /// <summary>Hex text of the bytes.</summary>
        public static string DB(byte[] data) {
            return System.BitConverter.ToString(data).Replace("-", "");
        }

        /// <summary>Whether both arrays hold the same bytes.</summary>
        public static bool fx(byte[] a, byte[] b) {
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }
    
        private static readonly System.Text.Encoding Latin1 = System.Text.Encoding.GetEncoding(28591);

        /// <summary>Number written in hex.</summary>
        public static int Dc(string hex) { return System.Convert.ToInt32(hex.Trim(), 16); }

        /// <summary>Long number written in hex.</summary>
        public static long Dt(string hex) { return System.Convert.ToInt64(hex.Trim(), 16); }

        /// <summary>Bytes written in hex (a serial number); blanks and colons are skipped.</summary>
        public static byte[] DG(string hex) {
            string digits = (hex ?? "").Replace(" ", "").Replace(":", "");
            if (digits.Length % 2 != 0) digits = "0" + digits;
            byte[] bytes = new byte[digits.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = System.Convert.ToByte(digits.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>Bytes as text, one character a byte.</summary>
        public static string Dj(byte[] data) { return data == null ? "" : Latin1.GetString(data); }
        /// <summary>The number as decimal text.</summary>
        public static string Dn(int value) { return value.ToString(); }
        /// <summary>The 4-byte big-endian number at offset.</summary>
        public static int fm(byte[] data, int offset) { return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3]; }

        /// <summary>Bytes as text, one character a byte.</summary>
        public static string Dx(byte[] data) { return Dj(data); }

        /// <summary>Text as bytes, one byte a character.</summary>
        public static byte[] DS(string text) { return Latin1.GetBytes(text ?? ""); }

        /// <summary>Text as bytes, one byte a character.</summary>
        public static byte[] Dy(string text) { return DS(text); }

        /// <summary>UTF-8 bytes as text.</summary>
        public static string Dm(byte[] data) { return System.Text.Encoding.UTF8.GetString(data); }

        /// <summary>Text as UTF-8 bytes.</summary>
        public static byte[] Dw(string text) { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); }

        /// <summary>Whether the text is null or empty.</summary>
        public static bool Dp(string text) { return string.IsNullOrEmpty(text); }

        /// <summary>Number in the text.</summary>
        public static long Dr(string text) { return long.Parse(text.Trim()); }

        /// <summary>Algorithm name without dashes.</summary>
        public static string e(string name) { return name == null ? null : name.Replace("-", ""); }

        /// <summary>Text from start to the end.</summary>
        public static string fE(string text, int start) { return text.Substring(start); }

        /// <summary>Text from start up to (not including) end.</summary>
        public static string W(string text, int start, int end) { return text.Substring(start, end - start); }

        /// <summary>The text split at the separator.</summary>
        public static string[] fi(string text, string separator) { return T(text, separator, false); }

        /// <summary>The text split at the separator, parts trimmed when asked.</summary>
        public static string[] T(string text, string separator, bool trim) {
            string[] parts = (text ?? "").Split(new string[] { separator }, System.StringSplitOptions.None);
            if (trim) for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
            return parts;
        }

        /// <summary>The text split at the separator, parts trimmed when asked, empty parts kept when asked.</summary>
        public static string[] P(string text, string separator, bool trim, bool keepEmpty) {
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            foreach (string part in T(text, separator, trim)) if (keepEmpty || part.Length > 0) parts.Add(part);
            return parts.ToArray();
        }

        /// <summary>Text in the named character set.</summary>
        public static byte[] fo(string text, string charset) { return Kb.b(text, charset); }

        /// <summary>Bytes in the named character set as text.</summary>
        public static string fR(byte[] data, string charset) { return Kb.U(data, charset); }

        /// <summary>Whether both texts are equal, case ignored.</summary>
        public static bool fq(string a, string b) { return string.Equals(a, b, System.StringComparison.OrdinalIgnoreCase); }

        /// <summary>Compares two texts.</summary>
        public static int ft(string a, string b) { return string.CompareOrdinal(a, b); }

        /// <summary>Copy of the bytes.</summary>
        public static byte[] G(byte[] data) { return data == null ? null : (byte[])data.Clone(); }

        /// <summary>Whether both arrays hold the same bytes.</summary>
        public static bool Z(byte[] a, byte[] b) { return fx(a, b); }

        /// <summary>Base64 text as bytes.</summary>
        public static byte[] j(string text) { return System.Convert.FromBase64String(text.Trim()); }

        /// <summary>Bytes as Base64 text.</summary>
        public static string m(byte[] data) { return System.Convert.ToBase64String(data); }

        /// <summary>Bytes Base64 encoded (as bytes), in 76-character lines when asked.</summary>
        public static byte[] S(byte[] data, bool lines) {
            return DS(System.Convert.ToBase64String(data, lines ? System.Base64FormattingOptions.InsertLineBreaks : System.Base64FormattingOptions.None));
        }

        /// <summary>Base64 bytes decoded.</summary>
        public static byte[] U(byte[] data) { return System.Convert.FromBase64String(Dj(data).Trim()); }

        /// <summary>Big-endian bytes of a number.</summary>
        public static byte[] n(int value) { return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }; }

        /// <summary>The bytes encoded in the format given (8: hex, lower case), as bytes.</summary>
        public static byte[] o(int format, byte[] data) {
            if (format != 8) throw new EdiEngineException(101, "Unsupported encoding format: " + format);
            return DS(DB(data).ToLower());
        }

        /// <summary>A new unique token (message ids, boundaries).</summary>
        public static string P() { return System.Guid.NewGuid().ToString("N"); }

        /// <summary>Value of the named header in a header block; "" when absent.</summary>
        public static string x(string headers, string name) {
            string value = "";
            bool found = false;
            foreach (string line in (headers ?? "").Replace("\r\n", "\n").Split('\n')) {
                if (found && line.Length > 0 && (line[0] == ' ' || line[0] == '\t')) { value += " " + line.Trim(); continue; }
                if (found) break;
                int colon = line.IndexOf(':');
                if (colon > 0 && fq(line.Substring(0, colon).Trim(), name)) { value = line.Substring(colon + 1).Trim(); found = true; }
            }
            return value;
        }
    
        /// <summary>count bytes of data from offset written in hex (the radix given must be 8: one byte, two digits), upper case when asked, as bytes.</summary>
        public static byte[] D(int bits, byte[] data, int offset, int count, bool upper) {
            string hex = DB(o(data, offset, count));
            return DS(upper ? hex : hex.ToLower());
        }

        /// <summary>count bytes of data from offset written in hex, as bytes.</summary>
        public static byte[] m(int bits, byte[] data, int offset, int count) {
            return D(bits, data, offset, count, true);
        }

        /// <summary>Hex digits (as bytes) decoded.</summary>
        public static byte[] K(int bits, byte[] hex) {
            return DG(Dj(hex));
        }
    
        /// <summary>Text of length bytes from offset, one character a byte.</summary>
        public static string U(byte[] data, int offset, int length) { return Latin1.GetString(data, offset, length); }

        /// <summary>Big-endian number of length bytes from offset.</summary>
        public static long m(byte[] data, int offset, int length) {
            long value = 0;
            for (int i = 0; i < length; i++) value = (value << 8) | data[offset + i];
            return value;
        }

        /// <summary>length bytes of data from offset as UTF-8 text.</summary>
        public static string F(byte[] data, int offset, int length) { return System.Text.Encoding.UTF8.GetString(data, offset, length); }
    }
}
