namespace ibe160C {
    // MIME header text codec: RFC 2047 encoded words and folding of long header lines.
    internal sealed class MimeHeaderCodec {
        private bool strict;

        public MimeHeaderCodec(bool strict) {
            this.strict = strict;
        }

        /// <summary>Header bytes as text (one character a byte).</summary>
        public string C(byte[] data) { return Pb.Dj(data); }
        /// <summary>length header bytes from offset as text (one character a byte).</summary>
        public string K(byte[] data, int offset, int length) { return Pb.Dj(Pb.o(data, offset, length)); }
        /// <summary>The character set that turns such text back into the same bytes.</summary>
        public string d() { return "iso-8859-1"; }

        /// <summary>A header value with its encoded words decoded.</summary>
        public string H(string value) { return P(value); }

        /// <summary>A header value with its encoded words (=?charset?B|Q?text?=) decoded.</summary>
        public static string P(string value) {
            if (value == null) return "";
            return System.Text.RegularExpressions.Regex.Replace(value, @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", m => {
                try {
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding(m.Groups[1].Value);
                    if (m.Groups[2].Value.ToUpper() == "B") return encoding.GetString(System.Convert.FromBase64String(m.Groups[3].Value));
                    string q = m.Groups[3].Value.Replace('_', ' ');
                    System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
                    for (int i = 0; i < q.Length; i++) {
                        if (q[i] == '=' && i + 2 < q.Length) { bytes.Add(System.Convert.ToByte(q.Substring(i + 1, 2), 16)); i += 2; }
                        else bytes.Add((byte)q[i]);
                    }
                    return encoding.GetString(bytes.ToArray());
                } catch (System.Exception) {
                    return m.Value;
                }
            }).Trim();
        }

        /// <summary>prefix + value folded at blanks into lines of at most width characters, continuations indented.</summary>
        public static string j(string prefix, string value, int width, string indent) {
            string line = prefix + value;
            if (line.Length <= width) return line;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            int start = 0;
            while (line.Length - start > width) {
                int cut = line.LastIndexOf(' ', start + width, width);
                if (cut <= start) break;
                text.Append(line, start, cut - start).Append("\r\n ").Append(indent);
                start = cut + 1;
            }
            text.Append(line.Substring(start));
            return text.ToString();
        }
    }
}
