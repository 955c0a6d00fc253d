using NamedPipes;
using Configuration;
using System;
using System.Globalization;

namespace NamedPipes {
/// <summary>
/// Encodes and decodes text. Capable of handling UTF-8 and MIME encoded text.
/// </summary>
class MailCharset : StringHelper {
	/// <summary>
	/// Both lists start with the empty name and "US-ASCII", the charsets that are written out
	/// without encoded words.
	/// </summary>
	private static ObjectList defaultCharsets;

	static MailCharset() {
		defaultCharsets = new ObjectList();
		defaultCharsets.Add("");
		defaultCharsets.Add("US-ASCII");
	}

	private int mode;

	private ObjectList specialCharsets = new ObjectList();
	private string charset;

	private string language;

	/// <summary>
	/// Creates a new instance of <i>MailCharset</i> and initializes it to support RFC 2047.
	/// </summary>
	public MailCharset(bool a) {
		if (a) {
			if (GetDefaultEncoding().CodePage == 932) {
				// Japanese Windows, set to ISO-2022-JP
				SetMode(1);
			} else {
				// Any other Windows, set to UTF-8
				SetMode(0);
			}
		}
	}
	
	public MailCharset():this(true) {}

	/// <summary>
	/// Sets the specified character encoding.
	/// </summary>
	internal void SetMode(int a) {
		// Set the current character encoding to the specified value.
		this.mode = a < 0 || a >= 2 ? 0 : a;
		// Clear the specialCharsets array to the default (i.e. remove support for ISO-2022-JP).
		this.specialCharsets = new ObjectList();
		// Any mode outside 0..1 has already been forced to 0 above, so one of the two cases always
		// runs.
		int b = this.mode;
		switch (b) {
		case 0:
		{
			// UTF-8
			this.language = this.charset = null;
			specialCharsets.Add("");
			specialCharsets.Add("US-ASCII");
			break;
		}
		case 1:
		{
			// ISO-2022-JP
			this.language = JapaneseCharset;
			// An empty charset with a language set makes the full charset just the language, and
			// decoding falls back to the default encoding.
			this.charset = "";
			specialCharsets.Add("");
			specialCharsets.Add("US-ASCII");
			specialCharsets.Add(JapaneseCharset);
			break;
		}
		}
	}

	internal int GetMode() {
		return this.mode;
	}

	internal void ReapplyMode() {
		SetMode(this.mode);
	}

	/// <summary>
	/// Joins charset and language as "charset/language", leaving the language out when it is empty
	/// or equals the charset; for example charset "" and language "X" gives "X".
	/// </summary>
	internal string GetFullCharset() {
		var a = this.charset == null ? "" : this.charset;
		if (this.language != null && this.language.Length > 0 && !a.Equals(this.language)) {
			if (a.Length > 0) {
				a += "/";
			}
			a += this.language;
		}
		return a;
	}

	/// <summary>
	/// With no "/" the whole string becomes both charset and language, so "A" sets both to "A",
	/// while "A/B" sets charset "A" and language "B".
	/// </summary>
	internal void ParseCharset(string a) {
		if (a == null) {
			a = "";
		}
		var b = a.IndexOf("/", StringComparison.Ordinal);
		this.charset = b == -1 ? a : a.Substring(0, b-0);
		this.language = b == -1 ? a : a.Substring(b + 1, a.Length-(b + 1));
	}

	internal string GetCharset() {
		return this.charset != null ? this.charset : "";
	}

	internal void SetCharset(string a) {
		this.charset = a;
	}

	internal void SetLanguage(string a) {
		this.language = a == null ? "" : a;
	}

	internal string GetLanguage() {
		return this.language != null ? this.language : "";
	}

	/// <summary>
	/// Any character above 0x7F needs an encoded word; plain ASCII returns the empty charset and is
	/// written as is.
	/// </summary>
	private static string GetWordCharset(char a) {
		if ((a & 0xff80) == 0) {
			return "";
		}
		return NonAsciiCharset;
	}

	internal string EncodeFolded(string a, int b) {
		return EncodeHeader("", a, b, "");
	}

	internal string EncodeWithPrefix(string a, string b, int c) {
		return EncodeHeader(a, b, c, this.language == null ? "" : this.language);
	}

	/// <summary>
	/// Returns the new length of the current line; when it passes the limit d, the line is broken
	/// with CR LF at the last space or tab and the count restarts at the moved tail.
	/// </summary>
	private static int AppendFolded(ByteBuilder a, byte[] b, int c, int d) {
		a.Append(b);
		c += b.Length;
		if (c > d) {
			// Determine the position of the last space or tab
			var e = Math.Max(a.LastIndexOfBuffer(ObjectBase.SpaceBytes), a.LastIndexOfBuffer(ObjectBase.TabBytes));
			if (e == -1) {
				return c;
			}
			// If the blanks before the break point sit right after a CR or LF, the line was
			// already broken, so no second CR LF is added.
			for (var f = e - 1; f > 0 ; f--) {
				var g = a.GetByte(f);
				if (g == 10 || g == 13) {
					// newline has already been added
					return c;
				}
				if (g != 9 && g != 32) {
					// not a newline, space, or tab. break;
					break;
				}
			}
			var h = a.GetTail(e);
			a.RemoveFrom(e).Append(ObjectBase.CrLfBytes).Append(h);
			c = h.Length;
		}
		return c;
	}

	private static void AppendWord(ByteBuilder a, string b, string c, string d, int e)
	{
		// LastIndexOfBuffer returns -1 when there is no CR LF, which gives 1 here; that case is
		// reset to 0 so the whole buffer counts as the current line.
		var f = a.LastIndexOfBuffer(ObjectBase.CrLfBytes) + 2; // assume that the buffer is ending with the last-inserted CR LF
		if (f == 1) {
			f = 0;
		}
		var g = a.GetLength() - f;
		if ("".Equals(c) || "US-ASCII".Equals(c))
		{
			TextBuilder h = new TextBuilder();
			for (int i = 0; i < b.Length; i++)
			{
				char j = b[i];
				if ((j == ' ') || (j == '\t') || (j == '\r') || (j == '\n'))
				{
					g = AppendFolded(a, StringHelper.ToBytes(h.ToText()), g, e);
					h = new TextBuilder("" + j);
				}
				else
				{
					h.AppendChar(j);
				}
			}
			// Output the remaining characters
			AppendFolded(a, StringHelper.ToBytes(h.ToText()), g, e);
			// Done
			return;
		}
		ByteBuilder k = new ByteBuilder();
		var l = 0;
		// This reads b[0] without a length check, so it needs a non-empty word whenever d is
		// empty.
		if ("".Equals(d)) {
			// Check for initial spaces
			var p = b[l];
			if ((p == ' ') || (p == '\t')) {
				l++;
				g = AppendFolded(a, new byte[] { (byte)p}, g, e);
			}
		}
		else {
			// Start the encoded word with a space
			k.SetContentBytes(ObjectBase.SpaceBytes);
		}
		var m = ToBytes("=?" + c + "?B?");
		var n = ToBytes("?=");
		var o = m.Length + n.Length;
		// Line length that remains for the encoded data
		e = (e - 4 - o) * 3 / 4;
		// Add opening and closing delimiters
		while (l < b.Length) {
			try {
				var q = e - g; // available bytes in output buffer
				// When less than 16 bytes are left, measure from the last blank instead; if that
				// still leaves too little, start a new line and use almost the full width.
				if (q < 16) {
					var r = Math.Max(a.LastIndexOfBuffer(ObjectBase.SpaceBytes), a.LastIndexOfBuffer(ObjectBase.TabBytes));
					q = e - (a.GetLength() - r);
				}
				if (q < 16) {
					q = e - 1;
				}
				// If the slice is not cut 2 characters short, it could split a multi-byte
				// character across two encoded words.
				var s = l + (q * 3 / 4 / 2); // allow for encoding to 2 octets per character
				if (s > b.Length) {
					s = b.Length;
				}
				else {
					s -= 2; // try to allow room for a UTF-8 character that is decomposed into 4 octets
				}
				// A very small line limit leaves no room for a character; the loop stops as on an error.
				if (s <= l) {
					break;
				}
				var u = EncodeBase64(EncodeString(Slice(b, l, s), c), false);
				k.AppendRange(m, 0, m.Length);
				k.AppendRange(u, 0, u.Length);
				k.AppendRange(n, 0, n.Length);
				// Every encoded word except the last ends in CR LF, so each one goes on its own
				// line.
				if (s < b.Length) {
					k.AppendRange(ObjectBase.CrLfBytes, 0, ObjectBase.CrLfBytes.Length);
				}
				g = AppendFolded(a, k.ToArray(), g, e);
				l = s;
				k.SetContentBytes(ObjectBase.SpaceBytes); // reset the string builder
			}
			catch(Exception) {
				break;
			}
		}
	}

	/// <summary>
	/// a is written as is before the value, c is the line width, and d is a charset that, when not
	/// empty, is forced for every non-ASCII run. Words are built in the loop below and only written
	/// once the charset changes, at a quote, or at the end.
	/// </summary>
	public static string EncodeHeader(string a, string b, int c, string d)
	{
		ByteBuilder e = new ByteBuilder();
		e.AppendText(a);
		var f = ""; // the current pre-word buffer
		var g = ""; // the character set for the pre-word
		var h = ""; // the character set for the current word
		var i = ""; // the character set for the previous word
		var j = ""; // the character set for the next word
		for (var k = 0; k < b.Length; k++) {
			var l = b[k];
			if ((l == '\r') || (l == '\n')) {
				l = ' '; // replace folding points with a space
			}
			if (l == ' ' || l == '\t') {
				f = f + g;
				// Note: When using a mixed character set, spaces should always be appended with the old character set.
				// That is, spaces are never an argument that forces a change in character sets.
				g = "" + l;
				h = "";
			}
			else if (l == '\"') {
				// A quote right after a backslash is escaped and stays part of the word; any other
				// quote flushes the pending text and is written on its own, never encoded.
				if (!(g + "").EndsWith("\\", StringComparison.Ordinal)) {
					f = f + g;
					if (f.Length > 0) {
						AppendWord(e, f + "" , i, j, c);
					}
					f = "";
					// Don't encode this portion of the string
					AppendWord(e, "\"", "", i, c);
					h = i = j = g = "";
					continue;
				}
				g = g + l;
			}
			else {
				var m = GetWordCharset(l);
				if ((m.Equals(h) == false)) {
					if (m.Equals(i)) {
						h = m;
					}
					else if (!i.Equals(d) && d.Length > 0) {
						if (f.Length > 0) {
							AppendWord(e, f + "", i, j, c);
						}
						f = "";
						j = i;
						h = i = d;
					}
					else if (!"".Equals(m) && d.Length == 0) {
						if (f.Length > 0) {
							AppendWord(e, f + "", i, j, c);
						}
						f = "";
						j = i;
						h = i = m;
					}
				}
				g = g + l;
			}
		}
		// Add the remaining characters
		f = f + g;
		// This always runs, so an empty value still goes through AppendWord with an empty word.
		AppendWord(e, f + "", i, j, c);

		return FromBytes(e.ToArray());
	}

	internal string DecodeValue(string a) {
		return DecodeHeader(a);
	}

	/// <summary>
	/// Joins neighbouring encoded words, trimming the plain text between them once output has
	/// started. If the input is badly formed, the loop stops and everything from f onward is copied
	/// as is.
	/// </summary>
	public static string DecodeHeader(string a) {
		var b = "";
		int c;
		int d;
		int e;
		var f = 0;
		EncodingCodec g = new EncodingCodec(null,new Object());
		for (; ; ) {
			// Find beginning of encoded string
			c = a.IndexOf("=?", f, StringComparison.Ordinal);
			if (c == -1) {
				break;
			}
			c += 2;
			// Check to see if there is a closing delimiter
			if (a.IndexOf("?=", c, StringComparison.Ordinal) == -1) {
				break;
			}
			// Otherwise, add preceeding unencoded characters to result
			var h = Slice(a, f, c - 2);
			// Strip spaces that may appear preceeding an encoding specification
			b += b.Length > 0 ? h.Trim() : h;
			// Find end of character set specification
			d = a.IndexOf("?", c, StringComparison.Ordinal);
			if (d == -1) {
				break;
			}
			// Parse character set
			var i = Slice(a, c, d);
			d++;
			// Find end of character encoding specification
			e = a.IndexOf("?", d, StringComparison.Ordinal);
			if (e == -1) {
				f = c - 2;
				break;
			}
			// Parse encoding format
			var j = Slice(a, d, e);
			e++;

			// Find end of encoded text
			f = a.IndexOf("?=", e, StringComparison.Ordinal);
			if (f == -1) {
				f = c - 2; // encoding was badly formed, so remove the leading delimiter
				break;
			}
			// Parse encoded string
			var k = Slice(a, e, f);
			try {
				// "Q" or "q" indicates Quoted Printable encoding
				var l = EqualsIgnoreCase(j, "b") ? 1 : 2;
				// Quotde printable strings used spaces to represent underscores
				if (l == 2) {
					k = k.Replace('_', ' ');
				}
				g.SetData(ToBytes(k));
				g.SetFormat(l);
				g.SetAction(1);
				b += DecodeString(g.GetResult(), i);
			}
			catch(Exception) {
				// ignore malformed UTF-8 sequence and continue decoding file
			}
			// Look for a next occurrance
			f += 2;
			// Check for a space between the previous close text and the next open text
			if (a.IndexOf(" ", f, StringComparison.Ordinal) == f) {
				f++; // skip over the space
			}
		}
		b += SliceFrom(a, f);
		// Clean up ISO-2022-JP text
		var m = "";
		d = 0;
		// Each section from a kanji shift-in up to its ASCII shift-out, escape sequences included,
		// is decoded as ISO-2022-JP. Once no complete pair remains, the loop stops.
		for (; ; ) {
			var n = d; // end of the previous section
			// Check for shift-in sequence for Japanese X208-1983 or X212-1990
			if ((c = b.IndexOf("\u001B$@", d, StringComparison.Ordinal)) == -1) {
				c = b.IndexOf("\u001B$B", d, StringComparison.Ordinal);
			}
			if (c == -1) {
				break;
			} // no special charsets
			// Keep the text preceding the shift-in sequence
			m += Slice(b, n, c);
			// Check for shift-out sequence
			if ((d = b.IndexOf("\u001B(B", c, StringComparison.Ordinal)) == -1) {
				d = b.IndexOf("\u001B(J", c, StringComparison.Ordinal);
			}
			if (d == -1) {
				d = c; // an unclosed section and everything after it are copied unchanged
				break;
			}
			// Include terminating escape sequence in section to convert
			d += 3;
			try {
				m += DecodeString(ToBytes(Slice(b, c, d)), JapaneseCharset);
			}
			catch(Exception) {
			}

		}
		// When there is no shift-in at all, d is still 0 here, so the whole string is copied.
		if (d >= 0 && d < b.Length) {
			m += SliceFrom(b, d);
		}
		return m.Trim();
	}

	/// <summary>
	/// Converts a byte array of the specified length and offset into a string, based on the current
	/// character encoding.
	/// </summary>
	internal string DecodeRange(byte[] a, int b, int c) {
		if (this.charset == null || this.charset.Length <= 0) {
			// Unicode
			return DecodeDefaultRange(a, b, c);
		}
		return DecodeStringRange(a, b, c, this.charset);
	}

	/// <summary>
	/// Converts the byte array into a string, based on the supplied character encoding.
	/// </summary>
	internal string DecodeAllBytes(byte[] a) {
		if (this.charset == null || this.charset.Length <= 0) {
			// Unicode
			return DecodeDefault(a);
		}
		return DecodeString(a, this.charset);
	}

	/// <summary>
	/// Converts a string into a byte array, based on the current character encoding.
	/// </summary>
	internal byte[] EncodeToBytes(string a) {
		if (this.language == null || this.language.Length <= 0) {
			// Unicode
			return EncodeDefault(a);
		}
		// Japanese or Other
		return EncodeString(a, this.language);
	}

	/// <summary>
	/// Attempts to detect and change the character encoding being used based on the supplied string, which is
	/// generally a Content-Type header. This allows reading text coming from other (generally external) programs.
	/// </summary>
	internal void ApplyContentTypeCharset(string a) {
		// If charset is currently unknown, then bail.
		if (this.charset == null) {
			return;
		}
		var b = a.ToLower(CultureInfo.InvariantCulture).IndexOf("charset", StringComparison.Ordinal);
		// If no charset directive, then bail.
		if (b == -1) {
			return;
		}
		// If no equals after charset then bail.
		b = a.IndexOf("=", b, StringComparison.Ordinal);
		if (b == -1) {
			return;
		}
		int c = b + 1;

		// Extract the charset from the remainder of the string.
		b = a.IndexOf(";", c, StringComparison.Ordinal);
		this.charset = b == -1 ? SliceFrom(a, c) : Slice(a, c, b);
		this.charset = this.charset.Trim();
		// If quotes still exist around it, then strip them out.
		if (this.charset.StartsWith("\"", StringComparison.Ordinal) || this.charset.StartsWith("\'", StringComparison.Ordinal)) {
			this.charset = SliceFrom(this.charset, 1);
		}
		if (this.charset.EndsWith("\"", StringComparison.Ordinal) || this.charset.EndsWith("\'", StringComparison.Ordinal)) {
			this.charset = Slice(this.charset, 0, this.charset.Length-1);
		}
		this.charset = NormalizeCharset(this.charset);
	}

	/// <summary>
	/// Doubles a period at the start of the buffer or right after any LF. For example ".a\n.b"
	/// becomes "..a\n..b".
	/// </summary>
	internal static ByteBuilder DotStuff(ByteBuilder a) {
		// Double any instances of a leading period at the start of a line.
		var b = 0;
		var c = ToBytes(".");
		var d = ToBytes("\n.");
		ByteBuilder e = new ByteBuilder();
		if (a.IndexOfInBuffer(c) == 0) {
			e.Append(c).Append(c);
			b = 1;
		}
		int f;
		// The search starts at b; ">=" 0 also stuffs a match at offset 0 (data starting with LF and
		// a dot).
		while ((f = a.IndexOf(d, b)) >= 0) {
			e.Append(a.GetRange(b, f)).Append(d).Append(c);
			b = f + 2;
		}
		return e.Append(a.GetRange(b, a.GetLength()));
	}
}
}
