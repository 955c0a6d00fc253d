namespace ibe160C {
    // Text helpers of the event arguments.
    internal static class Kb {
        /// <summary>Decodes bytes with the named character set; the default code page when none is named.</summary>
        public static string U(byte[] data, string charset) {
            if (data == null) return "";
            System.Text.Encoding encoding = string.IsNullOrEmpty(charset) ? System.Text.Encoding.Default : System.Text.Encoding.GetEncoding(charset);
            return encoding.GetString(data);
        }

        /// <summary>Encodes text with the named character set; the default code page when none is named.</summary>
        public static byte[] b(string text, string charset) {
            if (text == null) return um.X;
            System.Text.Encoding encoding = string.IsNullOrEmpty(charset) ? System.Text.Encoding.Default : System.Text.Encoding.GetEncoding(charset);
            return encoding.GetBytes(text);
        }
    }
}
