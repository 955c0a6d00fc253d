/*
 * Encodes and decodes message header text as MIME encoded words, folding lines at whitespace to a
 * length limit, and keeps a charset and language pair that chooses how bytes are read and written.
 * EncodeHeader splits the value into runs by charset and hands each run to AppendEncoded.
 * AppendEncoded writes plain ASCII words or Base64 encoded words into a LineBuffer through
 * AppendFolded. DecodeWords reverses the encoded-word form, then decodes escape-sequence runs with
 * JisCharset. ServiceException carries an integer error code beside its message, and
 * PlatformHelper gathers static wrappers for time, monitors, DNS, sockets, locked dictionary
 * access, files and text streams, several of which turn failures into a ServiceException or a
 * fallback value. ForwardingEncoding passes conversions to an inner Encoding but can hide its
 * preamble, RegexPattern and MatchEnumerator wrap Regex matching and replacement, and
 * CloneableBase supplies a shallow Clone.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Transport.Streams;
using AeadCipher;

namespace AeadCipher
{

	/// <summary>
	/// Holds a mode of 0 or 1, a charset used for reading bytes and a language used for writing
	/// them; the static encode and decode methods need none of this instance state.
	/// </summary>
	internal class HeaderCharset : BufferHelper
	{
		/// <summary>
		/// Any value outside 0..1 becomes 0, so SetMode(5) acts as SetMode(0). Mode 0 sets charset
		/// and language to null, which makes ParseCharsetParameter do nothing later. Mode 1 sets
		/// the language to JisCharset and the charset to empty, so reads use default decoding while
		/// GetBytes encodes with JisCharset. Each call replaces _charsets with a fresh list.
		/// </summary>
		internal void SetMode(int a)
		{
			_mode = ((a < 0) || (a >= 2) ) ? 0 : a;
			_charsets = new ObjectList();
			switch (_mode)
			{
				case 0:
					_language = _charset = null;
					_charsets.Add("");
					_charsets.Add("US-ASCII");
					break;
				case 1:
					_language = JisCharset;
					_charset = "";
					_charsets.Add("");
					_charsets.Add("US-ASCII");
					_charsets.Add(JisCharset);
					break;
			}
		}

		internal int GetMode()
		{
			return _mode;
		}

		/// <summary>
		/// Rebuilds the state from the current mode, discarding any charset or language set since,
		/// such as one found by ParseCharsetParameter.
		/// </summary>
		internal void Reapply()
		{
			SetMode(_mode);
		}

		/// <summary>
		/// Joins the two as "charset/language" and leaves out the language when it is null, empty
		/// or equal to the charset. Example: charset X and language Y give "X/Y"; both X give "X";
		/// a null charset with language Y gives "Y".
		/// </summary>
		internal string GetCombinedCharset()
		{
			string s = (_charset == null) ? "" : _charset;
			if ((_language != null) &&
				(_language.Length > 0) &&
				(!s.Equals(_language)
				))
			{
				if (s.Length > 0)
				{
					s = s + "/";
				}
				s = s + _language;
			}
			return s;
		}

		/// <summary>
		/// Splits at the first slash, so "X/Y" sets charset X and language Y. Without a slash both
		/// fields get the whole string, which GetCombinedCharset turns back into the same single
		/// name. Null is read as empty.
		/// </summary>
		internal void ParseCombined(string a)
		{
			if (a == null)
			{
				a = "";
			}
			int i = a.IndexOf("/", StringComparison.Ordinal);
			_charset = (i == -1) ? a : BufferHelper.SubstringRange(a, 0, i);
			_language = (i == -1) ? a : BufferHelper.SubstringFrom(a, i + 1);
		}

		internal string GetCharset()
		{
			if (_charset != null)
			{
				return _charset;
			}
			return "";
		}

		internal void SetCharset(string a)
		{
			_charset = a;
		}

		/// <summary>
		/// Null becomes empty here, while SetCharset stores null as given; the difference matters
		/// to ParseCharsetParameter, which acts only on a non-null charset.
		/// </summary>
		internal void SetLanguage(string a)
		{
			_language = (a == null) ? "" : a;
		}

		internal string GetLanguage()
		{
			if (_language != null)
			{
				return _language;
			}
			return "";
		}

		/// <summary>
		/// The mask clears the low seven bits, so the result is empty exactly for code points below
		/// 128: 'A' (65) gives empty, while 'é' (233) gives NonAsciiCharset.
		/// </summary>
		private static string CharsetFor(char c)
		{
			if ((c & 65408) == 0)
			{
				return "";
			}
			return NonAsciiCharset;
		}

		/// <summary>
		/// No prefix and no forced charset, so only runs that hold non-ASCII characters become
		/// encoded words.
		/// </summary>
		internal string EncodeText(string value, int maxLineLength)
		{
			return EncodeHeader("", value, maxLineLength, "");
		}

		/// <summary>
		/// The prefix a is written first and counts toward the first line's length; a set language
		/// is forced as the charset of every run that holds a non-ASCII character.
		/// </summary>
		internal string EncodeWithCharset(string a, string value, int maxLineLength)
		{
			return EncodeHeader(a, value, maxLineLength, (_language == null) ? "" : _language);
		}

		/// <summary>
		/// Appends b and returns the new column, where c is the column before and d the limit. On
		/// overflow it breaks before the last space or tab in the whole buffer, moving that
		/// whitespace and all after it to a new line, so the returned column is the tail's length.
		/// Example: column 8 after "Key: abc", limit 10, appending " defghi" gives 15; the space at
		/// index 8 follows 'c', so a line break goes in before it and 7 is returned.
		/// </summary>
		private static int AppendFolded(LineBuffer a, byte[] b, int c, int d)
		{
			a.Append(b);
			c += b.Length;
			if (c > d)
			{
				int e = Math.Max(
					a.LastIndexOf(CommonBase.SpaceBytes),
					a.LastIndexOf(CommonBase.TabBytes)
					);
				// With no whitespace anywhere in the buffer, the line is left longer than the
				// limit.
				if (e == -1)
				{
					return c;
				}
				// Walks back over whitespace in front of the break point; reaching CR or LF first
				// means the line holds only whitespace before it, and folding would leave a line
				// of nothing but whitespace, so nothing is moved.
				for (int i = e - 1; i > 0; i--)
				{
					byte f = a.ByteAt(i);
					if ((f == '\n') ||
						(f == '\r')
						)
					{
						return c;
					}
					if ((f != '\t') &&
						(f != ' ')
						)
					{
						break;
					}
				}
				byte[] g = a.TailFrom(e);
				a.Truncate(e).Append(CommonBase.LineBreakBytes).Append(g);
				c = g.Length;
			}
			return c;
		}

		/// <summary>
		/// Writes text b in charset c after the buffer's current last line, using e as the line
		/// limit; d is the charset of the run before, which decides whether a leading space is
		/// written raw.
		/// </summary>
		private static void AppendEncoded(LineBuffer a, string b, string c, string d, int e)
		{
			// The column counts from just past the last two-byte line break; with none,
			// LastIndexOf gives -1, f becomes 1, and it is reset to the buffer start.
			int f = a.LastIndexOf(CommonBase.LineBreakBytes) + 2;
			if (f == 1)
			{
				f = 0;
			}
			int g = a.GetLength() - f;
			if (
				(c.Equals("")) ||
				(c.Equals("US-ASCII"))
				)
			{
				// Plain path: each whitespace character starts a new word that carries it in
				// front, so AppendFolded can only break before a word. Example: "a b" is appended
				// as "a" and then " b".
				TextBuilder h = new TextBuilder();
				for (int i = 0; i < b.Length; i++)
				{
					char j = b[i];
					if ((j == ' ') ||
						(j == '\t') ||
						(j == '\r') ||
						(j == '\n')
						)
					{
						g = AppendFolded(a, ToAsciiBytes(h.GetText()), g, e);
						h = new TextBuilder(j.ToString());
					}
					else
					{
						h.AppendChar(j);
					}
				}
				AppendFolded(a, ToAsciiBytes(h.GetText()), g, e);
				return;
			}
			LineBuffer k = new LineBuffer();
			int l = 0;
			// After a plain run, a leading space or tab is written as is to separate the encoded
			// word from the text before it; after another encoded run the word opens instead with
			// the space placed in k.
			if (d.Equals(""))
			{
				char m = b[l];
				if ((m == ' ') ||
					(m == '\t')
					)
				{
					l++;
					g = AppendFolded(a,
						new byte[]
						{
							(byte) m
						},
						g,
						e);
				}
			}
			else
			{
				k.SetContent(CommonBase.SpaceBytes);
			}
			byte[] n = ToAsciiBytes("=?" + c + "?B?");
			byte[] o = ToAsciiBytes("?=");
			int p = n.Length + o.Length;
			// Turns the line limit into a byte budget for the text inside one encoded word: take
			// off 4 and the wrapper length, then scale by 3/4 since Base64 writes 4 characters per
			// 3 bytes. Example: limit 76 and charset name ABC give a wrapper of 8 plus 2, so
			// (76-4-10)*3/4 = 46.
			e = ((e - 4 - p) * 3) / 4;
			while (l < b.Length)
			{
				// An exception on one chunk ends the encoding; the chunks written so far are kept.
				try
				{
					// q is the room left on the current line; under 16 it is measured from the
					// last whitespace, where a fold would start a new line, and failing that a
					// whole line is assumed.
					int q = e - g;
					if (q < 16)
					{
						int r = Math.Max(
							a.LastIndexOf(CommonBase.SpaceBytes),
							a.LastIndexOf(CommonBase.TabBytes)
							);
						q = e - (a.GetLength() - r);
					}
					if (q < 16)
					{
						q = e - 1;
					}
					// The chunk takes half of three quarters of q in characters, less two unless
					// it reaches the end. Example: q 46 gives 46*3/4 = 34, half is 17, so 15
					// characters when more text follows.
					int s = l + (((q * 3) / 4) / 2);
					if (s > b.Length)
					{
						s = b.Length;
					}
					else
					{
						s -= 2;
					}
					// A very small line limit leaves no room for a character; the loop stops as on
					// an error.
					if (s <= l)
					{
						break;
					}
					byte[] t = Base64Encode(EncodeCharset(SubstringRange(b, l, s), c), false);
					k.Write(n, 0, n.Length);
					k.Write(t, 0, t.Length);
					k.Write(o, 0, o.Length);
					// A line break follows each chunk but the last, and k is reset to one space,
					// so every later encoded word starts its continuation line with whitespace.
					if (s < b.Length)
					{
						k.Write(CommonBase.LineBreakBytes, 0, CommonBase.LineBreakBytes.Length);
					}
					g = AppendFolded(a, k.ToArray(), g, e);
					l = s;
					k.SetContent(CommonBase.SpaceBytes);
				}
				catch (Exception)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Splits the value into runs: r is the charset of the run being built, charset that of the
		/// run before, cacheToken the finished words of the run and current the word in progress
		/// with its leading whitespace. A change of run flushes cacheToken through AppendEncoded.
		/// Example with no forced charset: in "a é", seeing 'é' flushes "a" as plain text; at the
		/// end " é" is written with its space raw and "é" as an encoded word.
		/// </summary>
		public static string EncodeHeader(string a, string value, int maxLineLength, string c)
		{
			LineBuffer d = new LineBuffer();
			d.AppendText(a);
			string cacheToken = "";
			string current = "";
			string lastCharset = "";
			string r = "";
			string charset = "";
			for (int i = 0; i < value.Length; i++)
			{
				char ch = value[i];
				if ((ch == '\r') ||
					(ch == '\n')
					)
				{
					// Line breaks in the value become spaces, so the only line breaks in the
					// output are those added by folding.
					ch = ' ';
				}
				if ((ch == ' ') ||
					(ch == '\t')
					)
				{
					cacheToken = cacheToken + current;
					current = ch.ToString();
					// Clearing lastCharset makes the next character of the new word be checked
					// against the run again.
					lastCharset = "";
				}
				else if (ch == '"')
				{
					// An unescaped quote ends the run and is written as plain text, and all
					// charset state is reset so the text after it starts as plain ASCII; a quote
					// after a backslash stays in the word.
					if (!((string) current).EndsWith("\\", StringComparison.Ordinal))
					{
						cacheToken = cacheToken + current;
						if (cacheToken.Length > 0)
						{
							AppendEncoded(d, (string) cacheToken, r, charset, maxLineLength);
						}
						cacheToken = "";
						AppendEncoded(d, "\"", "", r, maxLineLength);
						string e = "";
						charset = e;
						r = e;
						lastCharset = e;
						current = "";
					}
					else
					{
						current = current + ch.ToString();
					}
				}
				else
				{
					string f = CharsetFor(ch);
					// Only a change from the previous character's class is examined, and ASCII
					// characters never switch a run back, so once a run turns non-ASCII it
					// continues until a quote or the end.
					if (!f.Equals(lastCharset))
					{
						if (f.Equals(r))
						{
							lastCharset = f;
						}
						else if ((!r.Equals(c)) &&
							(c.Length > 0)
							)
						{
							if (cacheToken.Length > 0)
							{
								AppendEncoded(d, (string) cacheToken, r, charset, maxLineLength);
							}
							cacheToken = "";
							charset = r;
							lastCharset = r = c;
						}
						else if ((!f.Equals("")) &&
							(c.Length == 0)
							)
						{
							if (cacheToken.Length > 0)
							{
								AppendEncoded(d, (string) cacheToken, r, charset, maxLineLength);
							}
							cacheToken = "";
							charset = r;
							lastCharset = r = f;
						}
					}
					current = current + ch.ToString();
				}
			}
			// The word in progress joins the last run before it is written.
			cacheToken = cacheToken + current;
			AppendEncoded(d, (string) cacheToken, r, charset, maxLineLength);
			return ToAsciiString(d.ToArray());
		}

		internal string DecodeHeader(string a)
		{
			return DecodeWords(a);
		}

		/// <summary>
		/// Replaces each =?charset?E?text?= word with its decoded text, E being B for Base64 and
		/// anything else Q, then decodes escape-sequence runs and trims the result. Once output
		/// exists, the text before each further word is trimmed, so whitespace between adjacent
		/// encoded words disappears.
		/// </summary>
		public static string DecodeWords(string value)
		{
			string outStr = "";
			int begin;
			int endEncodingMsg;
			int start = 0;
			TransferCoder bytesOut = new TransferCoder(null, new object());
			while (true)
			{
				// Look for sequences of the form:
				//     =?charset?E?encoded text?=
				// where 'E' is either 'B' or 'Q'.
				begin = value.IndexOf("=?", start, StringComparison.Ordinal);
				if (begin == -1) // No more encoded words
				{
					break;
				}
				// Try to parse an encoded word
				begin += 2; // skip over '=?'
				// With no "?=" left, the loop ends and the rest from start is copied undecoded.
				if (value.IndexOf("?=", begin, StringComparison.Ordinal) == -1)
				{
					break;
				}
				outStr += (outStr.Length > 0) ? SubstringRange(value, start, begin - 2).Trim() : SubstringRange(value, start, begin - 2);

				// Get charset name between '=?' and '?'
				endEncodingMsg = value.IndexOf("?", begin, StringComparison.Ordinal);
				if (endEncodingMsg == -1)
				{
					break;
				}
				string charset = SubstringRange(value, begin, endEncodingMsg);

				// Get the encoding type 'Q' or 'B'
				endEncodingMsg++;
				int endType = value.IndexOf("?", endEncodingMsg, StringComparison.Ordinal);
				// When the word is not closed, start goes back to its "=?" so the rest of the
				// value is copied undecoded after the loop.
				if (endType == -1)
				{
					start = begin - 2;
					break;
				}
				string type = SubstringRange(value, endEncodingMsg, endType);

				// Get the encoded word data and decode it
				endType++;
				start = value.IndexOf("?=", endType, StringComparison.Ordinal);
				if (start == -1)
				{
					start = begin - 2;
					break;
				}
				string encodedData = SubstringRange(value, endType, start);
				try
				{
					// Format 1 selects Base64 and 2 Q decoding; Q writes spaces as underscores, so
					// those are restored first. A word that fails to decode is left out of the
					// output.
					var b64 = (EqualsIgnoreCase(type, "b") ? 1 : 2);
					if (b64 == 2)
					{
						encodedData = encodedData.Replace('_', ' ');
					}
					bytesOut.SetEncodedData(ToAsciiBytes(encodedData));
					bytesOut.SetFormat(b64);
					bytesOut.SetAction(1);
					outStr = outStr + DecodeCharset(bytesOut.GetDecodedData(), charset);
				}
				catch (Exception)
				{
				}
				start = start + 2; // skip over '?='
				// A single space after a word is skipped.
				if (value.IndexOf(" ", start, StringComparison.Ordinal) == start)
				{
					start++;
				}
			}
			outStr = outStr + SubstringFrom(value, start);

			string final = "";
			endEncodingMsg = 0;
			while (true)
			{
				// Looks for ESC $@ or ESC $B and then the next ESC (B or ESC (J; the +3 keeps the
				// three-character closing sequence inside the run passed to DecodeCharset. With no
				// opening sequence, endEncodingMsg stays 0 and the whole text is copied to final.
				begin = outStr.IndexOf((char) 27 + "$@", endEncodingMsg, StringComparison.Ordinal);
				if (begin == -1)
				{
					begin = outStr.IndexOf((char) 27 + "$B", endEncodingMsg, StringComparison.Ordinal);
				}
				if (begin == -1)
				{
					break;
				}
				endEncodingMsg = outStr.IndexOf((char) 27 + "(B", begin, StringComparison.Ordinal);
				if (endEncodingMsg == -1)
				{
					endEncodingMsg = outStr.IndexOf((char) 27 + "(J", begin, StringComparison.Ordinal);
				}
				if (endEncodingMsg == -1)
				{
					endEncodingMsg = begin;
					break;
				}
				endEncodingMsg += 3;
				try
				{
					final = final + DecodeCharset(ToAsciiBytes(SubstringRange(outStr, begin, endEncodingMsg)), JisCharset);
				}
				catch (Exception)
				{
				}
			}
			if ((endEncodingMsg >= 0) &&
				(endEncodingMsg < outStr.Length))
			{
				final = final + SubstringFrom(outStr, endEncodingMsg);
			}
			return final.Trim();
		}

		/// <summary>
		/// A null or empty charset selects default decoding; otherwise the named charset is used.
		/// </summary>
		internal string ReadString(byte[] b, int off, int len)
		{
			if ((_charset == null) || (_charset.Length <= 0))
			{
				return DecodeDefaultRange(b, off, len);
			}
			return DecodeRange(b, off, len, _charset);
		}

		internal string DecodeBytes(byte[] b)
		{
			if ((_charset == null) || (_charset.Length <= 0))
			{
				return DecodeDefault(b);
			}
			return DecodeCharset(b, _charset);
		}

		/// <summary>
		/// The encoding here is chosen by the language field, not the charset, so in mode 1 bytes
		/// are written with JisCharset while reads use default decoding.
		/// </summary>
		internal byte[] GetBytes(string a)
		{
			if ((_language == null) || (_language.Length <= 0))
			{
				return EncodeDefault(a);
			}
			return EncodeCharset(a, _language);
		}

		/// <summary>
		/// Acts only when a charset is already set, so mode 0 ignores it. Example: text/plain;
		/// charset="ISO-8859-1"; x=y finds "charset" in any letter case, takes the text after the
		/// next '=' up to ';', trims it, drops one quote at each end and normalizes ISO-8859-1.
		/// </summary>
		internal void ParseCharsetParameter(string a)
		{
			if (_charset == null)
			{
				return;
			}
			int i = a.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("charset", StringComparison.Ordinal);
			if (i == -1)
			{
				return;
			}
			i = a.IndexOf("=", i, StringComparison.Ordinal);
			if (i == -1)
			{
				return;
			}
			int n = i + 1;
			i = a.IndexOf(";", n, StringComparison.Ordinal);
			_charset = (i == -1) ? SubstringFrom(a, n) : SubstringRange(a, n, i);
			_charset = _charset.Trim();
			if (_charset.StartsWith("\"", StringComparison.Ordinal) ||
				_charset.StartsWith("'", StringComparison.Ordinal)
				)
			{
				_charset = SubstringFrom(_charset, 1);
			}
			if (_charset.EndsWith("\"", StringComparison.Ordinal) ||
				_charset.EndsWith("'", StringComparison.Ordinal)
				)
			{
				_charset = SubstringRange(_charset, 0, _charset.Length - 1);
			}
			_charset = NormalizeCharset(_charset);
		}

		/// <summary>
		/// Doubles a dot at the start of the data and after every LF, as SMTP dot-stuffing does,
		/// building a new buffer. Example: ".x\n.y" becomes "..x\n..y": the leading dot writes ".."
		/// and sets h to 1, then the match at 2 copies "x", "\n." and one more dot, and h moves to
		/// 4.
		/// </summary>
		internal static LineBuffer DotStuff(LineBuffer a)
		{
			int h = 0;
			byte[] b = ToAsciiBytes(".");
			byte[] c = ToAsciiBytes("\n.");
			LineBuffer d = new LineBuffer();
			int i;
			if (a.IndexOf(b) == 0)
			{
				d.Append(b).Append(b);
				h = 1;
			}
			// The search starts at h, past the previous "\n.", so each match is handled once. The
			// condition is ">= 0", so a match at offset 0 (data starting with LF and a dot) is
			// stuffed too.
			while ((i = a.IndexOfFrom(c, h)) >= 0)
			{
				d.Append(a.Range(h, i)).Append(c).Append(b);
				h = i + 2;
			}
			return d.Append(a.Range(h, a.GetLength()));
		}

		/// <summary>
		/// Rebuilt by SetMode with empty and US-ASCII, plus JisCharset in mode 1.
		/// </summary>
		private ObjectList _charsets = new ObjectList();
		private int _mode;
		/// <summary>
		/// Null until SetMode or a setter runs; null and empty both mean default decoding.
		/// </summary>
		private string _charset;
		private string _language;
		/// <summary>
		/// Static field initializers run before the static constructor body, so _defaultCharsets
		/// already exists here although it is declared below.
		/// </summary>
		static HeaderCharset()
		{
			_defaultCharsets.Add("");
			_defaultCharsets.Add("US-ASCII");
		}

		private static ObjectList _defaultCharsets = new ObjectList();
		/// <summary>
		/// With detection on, mode 1 is chosen only when the default encoding has code page 932.
		/// With it off, SetMode is never called, leaving mode 0 with a null charset and language
		/// and an empty _charsets.
		/// </summary>
		public HeaderCharset(bool detectJISvsSJIS)
		{
			if (detectJISvsSJIS)
			{
				int cp = GetDefaultEncoding().CodePage;
				const int cpSJIS = 932;
				if (cp == cpSJIS)
				{
					SetMode(1);
				}
				else
				{
					SetMode(0);
				}
			}
		}

		public HeaderCharset() : this(true)
		{
		}
	}
}

namespace AeadCipher
{

	/// <summary>
	/// Exception with an integer code beside its message; the static helpers pull message text and
	/// codes out of any exception.
	/// </summary>
	internal class ServiceException : Exception
	{
		/// <summary>
		/// For a TypeInitializationException the inner exception's message is appended after a
		/// CRLF.
		/// </summary>
		public static string FullMessage(Exception a)
		{
			if (a is TypeInitializationException)
			{
				return a.Message + "\r\n" + a.InnerException.Message;
			}
			return a.Message;
		}

		/// <summary>
		/// When b is true, strips only space, tab, CR and LF from both ends, unlike string.Trim; a
		/// message made only of those becomes empty.
		/// </summary>
		public static string GetTrimmedMessage(Exception a, bool b)
		{
			string c = FullMessage(a);
			if ((c != null) &&
				b
				)
			{
				int d = 0;
				int e = c.Length - 1;
				while (d <= e)
				{
					if ((c[d] != ' ') &&
						(c[d] != '\t') &&
						(c[d] != '\r') &&
						(c[d] != '\n')
						)
					{
						break;
					}
					d++;
				}
				while (d <= e)
				{
					if ((c[e] != ' ') &&
						(c[e] != '\t') &&
						(c[e] != '\r') &&
						(c[e] != '\n')
						)
					{
						break;
					}
					e--;
				}
				if (d > e)
				{
					c = "";
				}
				else
				{
					c = BufferHelper.SubstringRange(c, d, e + 1);
				}
			}
			return c;
		}

		/// <summary>
		/// Falls back to b when the message is null or empty.
		/// </summary>
		public static string GetMessageOrDefault(Exception a, string b)
		{
			string c = FullMessage(a);
			if ((c != null) &&
				(c.Length != 0)
				)
			{
				return c;
			}
			return b;
		}

		public static int ErrorCodeOf(Exception a)
		{
			return CodeOf(a);
		}

		/// <summary>
		/// A ServiceException gives its own code, a SocketException its SocketErrorCode enum value
		/// or its native ErrorCode depending on PlatformSupport, and anything else GeneralError
		/// (700).
		/// </summary>
		private static int CodeOf(Exception a)
		{
			if (a is ServiceException)
			{
				return ((ServiceException) a).GetErrorCode();
			}
			if (a is System.Net.Sockets.SocketException)
			{
				if (!PlatformSupport.UsesNativeSocketErrors())
				{
					return (int) ((System.Net.Sockets.SocketException) a).SocketErrorCode;
				}
				return ((System.Net.Sockets.SocketException) a).ErrorCode;
			}
			return GeneralError;
		}

		/// <summary>
		/// Other exceptions get a "System error: " prefix; this is the message used when a
		/// ServiceException wraps an exception without its own message.
		/// </summary>
		private static string MessageOf(Exception a)
		{
			if (a is ServiceException)
			{
				return ((ServiceException) a).BuildMessage();
			}
			return "System error: " + FullMessage(a);
		}

		private int _errorCode;
		public ServiceException(Exception a, int b, string c) : base(c, a)
		{
			_errorCode = b;
		}

		public ServiceException(int a, string c) : this(null, a, c)
		{
		}

		/// <summary>
		/// A message-only exception gets code 0, the None value.
		/// </summary>
		public ServiceException(string c) : this(0, c)
		{
		}

		/// <summary>
		/// The code comes from the wrapped exception, such as a socket error code; a null a reaches
		/// CodeOf and yields GeneralError.
		/// </summary>
		public ServiceException(Exception a, string c) : this(a, CodeOf(a), c)
		{
		}

		public ServiceException(Exception a) : this(a, MessageOf(a))
		{
		}

		public const int Unknown = -1;
		public const int None = 0;
		public const int ProtocolError = 699;
		public const int GeneralError = 700;
		public virtual int GetErrorCode()
		{
			return _errorCode;
		}

		public virtual string BuildMessage()
		{
			return Message;
		}
	}
}

namespace AeadCipher
{

	internal class PlatformHelper
	{
		/// <summary>
		/// DateTime ticks are 100 ns, so after subtracting the tick count of the Unix epoch,
		/// dividing by 10000 gives milliseconds.
		/// </summary>
		public static long GetUnixTimeMillis()
		{
			return (System.DateTime.UtcNow.Ticks - 621355968000000000) /
				10000;
		}

		public static void CopyBytes(byte[] a, int b, byte[] c, int d, int e)
		{
			System.Array.Copy(a, b, c, d, e);
		}

		public static System.Threading.Thread GetCurrentThread()
		{
			return System.Threading.Thread.CurrentThread;
		}

		/// <summary>
		/// Monitor.PulseAll and Monitor.Wait require the caller to hold the lock on a; without it
		/// they throw SynchronizationLockException.
		/// </summary>
		public static void PulseAllWaiters(object a)
		{
			Monitor.PulseAll(a);
		}

		public static void WaitTimed(object a, int b)
		{
			Monitor.Wait(a, b);
		}

		public static void WaitIndefinitely(object a)
		{
			Monitor.Wait(a);
		}

		public static string GetHostName()
		{
			return System.Net.Dns.GetHostName();
		}

		public static bool IsIPv6(System.Net.IPAddress a)
		{
			return (a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
		}

		/// <summary>
		/// Any string that does not parse as an address, or parses as IPv4, gives false.
		/// </summary>
		public static bool IsIPv6Literal(string a)
		{
			try
			{
				System.Net.IPAddress b = null;
				if (!System.Net.IPAddress.TryParse(a, out b))
				{
					return false;
				}
				return (b.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6);
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the first address in DNS order of the requested family: IPv6 when b is true, any
		/// non-IPv6 address otherwise. A lookup failure is rethrown as a ServiceException whose
		/// code comes from CodeOf; no match throws code 0 naming the host.
		/// </summary>
		public static System.Net.IPAddress ResolveAddress(string a, bool b)
		{
			System.Net.IPAddress[] c = null;
			try
			{
				c = System.Net.Dns.GetHostAddresses(a);
			}
			catch (Exception e)
			{
				throw (new ServiceException(e));
			}
			for (int i = 0; i < c.Length; i++)
			{
				if (b &&
					IsIPv6(c[i])
					)
				{
					return c[i];
				}
				if (!b &&
					(!IsIPv6(c[i]))
					)
				{
					return c[i];
				}
			}
			throw (
				new ServiceException(
					0,
					"Could not detect an IPv" +
						((b) ? "6" : "4") +
						" address for hostname \"" + a + "\"."
					)
				);
		}

		public static string ResolveAddressText(string a, bool b)
		{
			return ResolveAddress(a, b).ToString();
		}

		/// <summary>
		/// A failed lookup or one that finds nothing returns one empty string rather than an empty
		/// array, so callers always get at least one element.
		/// </summary>
		public static string[] ResolveAllAddresses(string a)
		{
			string[] b =
			{""
			}
				;
			try
			{
				System.Net.IPAddress[] c = null;
				c = System.Net.Dns.GetHostAddresses(a);
				if (c.Length != 0)
				{
					b = new string[c.Length];
				}
				for (int i = 0; i < c.Length; i++)
				{
					b[i] = c[i].ToString();
				}
			}
			catch (Exception)
			{
				b = new string[]
				{
					""
				};
			}
			return b;
		}

		public static string GetLocalAddressText(bool a)
		{
			return ResolveAddressText(GetHostName(), a);
		}

		public static string GetLocalIPv4Text()
		{
			return GetLocalAddressText(false);
		}

		/// <summary>
		/// Each of these calls locks the dictionary's SyncRoot, so they exclude other code only if
		/// it locks the same object.
		/// </summary>
		public static object SynchronizedGet(System.Collections.IDictionary a, object b)
		{
			lock (a.SyncRoot)
			{
				return a[b];
			}
		}

		public static void SynchronizedSet(System.Collections.IDictionary a, object b, object c)
		{
			lock (a.SyncRoot)
			{
				a[b] = c;
			}
		}

		public static void SynchronizedRemove(System.Collections.IDictionary a, object b)
		{
			lock (a.SyncRoot)
			{
				a.Remove(b);
			}
		}

		public static void SynchronizedClear(System.Collections.IDictionary a)
		{
			lock (a.SyncRoot)
			{
				a.Clear();
			}
		}

		public static bool SynchronizedContains(System.Collections.IDictionary a, object b)
		{
			lock (a.SyncRoot)
			{
				return a.Contains(b);
			}
		}

		public static void InsertItem(Transport.Streams.ObjectList a, int b, object c)
		{
			a.Insert(b, c);
		}

		public static int IndexOfItem(Transport.Streams.ObjectList a, object b)
		{
			return IndexOfItemFrom(a, b, 0);
		}

		/// <summary>
		/// Nulls match each other and other items match by Equals, searching from index c; -1 when
		/// none matches.
		/// </summary>
		public static int IndexOfItemFrom(Transport.Streams.ObjectList a, object b, int c)
		{
			for (int i = c; i < a.Count; i++)
			{
				object o = a[i];
				if ((o == null && b == null) || ((o != null) && (o.Equals(b))))
				{
					return i;
				}
			}
			return -1;
		}

		public static int LastIndexOfItem(Transport.Streams.ObjectList a, object b)
		{
			for (int i = a.Count - 1; i >= 0; i--)
			{
				object o = a[i];
				if ((o == null && b == null) || ((o != null) && (o.Equals(b))))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// A Hashtable is cloned first so its keys can be enumerated while the original changes;
		/// enumerating it directly would throw after a modification. Other dictionaries are
		/// enumerated directly.
		/// </summary>
		public static System.Collections.IEnumerator GetKeysEnumerator(System.Collections.IDictionary a)
		{
			if (a is System.Collections.Hashtable)
			{
				a = (System.Collections.IDictionary) ((System.Collections.Hashtable) a).Clone();
			}
			return GetCollectionEnumerator(a.Keys);
		}

		public static System.Collections.IEnumerator GetCollectionEnumerator(System.Collections.ICollection a)
		{
			return a.GetEnumerator();
		}

		public static int GetCount(System.Collections.IDictionary a)
		{
			return a.Count;
		}

		/// <summary>
		/// 0 means no socket or no bound local endpoint; the cast throws if the endpoint is not an
		/// IPEndPoint.
		/// </summary>
		public static int GetLocalPort(System.Net.Sockets.Socket a)
		{
			if (a == null)
			{
				return 0;
			}
			if (a.LocalEndPoint == null)
			{
				return 0;
			}
			return ((System.Net.IPEndPoint) a.LocalEndPoint).Port;
		}

		public static string GetLocalAddress(System.Net.Sockets.Socket a)
		{
			if (a == null)
			{
				return "";
			}
			if (a.LocalEndPoint == null)
			{
				return "";
			}
			return ((System.Net.IPEndPoint) a.LocalEndPoint).Address.ToString();
		}

		public static bool ArePathsEqual(Transport.Streams.FilePath a, Transport.Streams.FilePath b)
		{
			return MovePath(a.GetPath(), b.GetPath());
		}

		/// <summary>
		/// A directory source is moved into b under its own name and true is returned, since
		/// Directory.Move reports failure by throwing. A file is renamed into b when b is a
		/// directory, otherwise to the path b, and RenameTo's result is returned.
		/// </summary>
		public static bool MovePath(string a, string b)
		{
			Transport.Streams.FilePath e = new Transport.Streams.FilePath(b);
			Transport.Streams.FilePath f = new Transport.Streams.FilePath(a);
			if (f.IsDirectory())
			{
				System.IO.Directory.Move(a, System.IO.Path.Combine(b, f.GetName()));
			}
			else
			{
				if (e.IsDirectory())
				{
					return
						f.RenameTo(
							new Transport.Streams.FilePath(System.IO.Path.Combine(b, f.GetName()))
							);
				}
				return
					f.RenameTo(
						e
						);
			}
			return true;
		}

		public static string CombinePaths(string a, string b)
		{
			if ((a == null) || (a.Length == 0))
			{
				return b;
			}
			if ((b == null) || (b.Length == 0))
			{
				return a;
			}
			if (b.StartsWith("\\", StringComparison.Ordinal) ||
				b.StartsWith("/", StringComparison.Ordinal)
				)
			{
				return b;
			}
			a = a.Replace("\\\\", "/");
			b = b.Replace("\\\\", "/");
			string c = a;
			if (!c.EndsWith("/", StringComparison.Ordinal))
			{
				c = c + "/";
			}
			c = c + b;
			return
				c.Replace("/", Transport.Streams.FilePath.Separator.Replace("\\\\", "\\\\\\\\"));
		}

		public static string GetRemoteAddress(System.Net.Sockets.Socket a)
		{
			if ((a == null) || (a.RemoteEndPoint == null))
			{
				return "";
			}
			return
				((System.Net.IPEndPoint) a.RemoteEndPoint).Address.ToString();
		}

		public static int GetRemotePort(System.Net.Sockets.Socket a)
		{
			if ((a == null) || (a.RemoteEndPoint == null))
			{
				return 0;
			}
			return ((System.Net.IPEndPoint) a.RemoteEndPoint).Port;
		}

		public static bool IsValidPath(string a)
		{
			try
			{
				return new Transport.Streams.FilePath(a).IsValid();
			}
			catch (Exception)
			{
				return false;
			}
		}

		public static System.IO.TextReader OpenTextReader(Transport.Streams.ChunkStream a)
		{
			return new System.IO.StreamReader(Transport.Streams.ChunkStream.ToStream(a));
		}

		/// <summary>
		/// If the encoding name cannot be resolved, or anything else in the first attempt throws, a
		/// reader with StreamReader's default encoding is returned instead.
		/// </summary>
		public static System.IO.TextReader OpenTextReaderWithEncoding(Transport.Streams.ChunkStream a, string b)
		{
			try
			{
				return new System.IO.StreamReader(Transport.Streams.ChunkStream.ToStream(a), System.Text.Encoding.GetEncoding(b));
			}
			catch
			{
				return new System.IO.StreamReader(Transport.Streams.ChunkStream.ToStream(a));
			}
		}

		public static System.IO.TextWriter OpenTextWriter(Transport.Streams.ChunkStream a)
		{
			return new System.IO.StreamWriter(Transport.Streams.ChunkStream.ToStream(a));
		}

		public static System.IO.TextWriter OpenTextWriterWithEncoding(Transport.Streams.ChunkStream a, string b)
		{
			try
			{
				return new System.IO.StreamWriter(Transport.Streams.ChunkStream.ToStream(a), System.Text.Encoding.GetEncoding(b));
			}
			catch
			{
				return new System.IO.StreamWriter(Transport.Streams.ChunkStream.ToStream(a));
			}
		}

		/// <summary>
		/// Prefers the stream's length minus its position; an IOException there falls back to
		/// Available(), and a second IOException gives 0.
		/// </summary>
		public static long GetRemainingLength(Transport.Streams.ChunkStream a)
		{
			try
			{
				System.IO.Stream s = a.BaseStream;
				return s.Length - s.Position;
			}
			catch (System.IO.IOException)
			{
			}
			try
			{
				return a.Available();
			}
			catch (System.IO.IOException)
			{
			}
			return 0;
		}

		/// <summary>
		/// Null, empty and names containing a NUL character are rejected before FilePath
		/// validation.
		/// </summary>
		public static bool IsValidFileName(string a)
		{
			if ((a == null) || (a.Length == 0))
			{
				return false;
			}
			if (a.IndexOf('\0') >= 0)
			{
				return false;
			}
			return new Transport.Streams.FilePath(a).IsValid();
		}

		public PlatformHelper()
		{
		}
	}
}

namespace AeadCipher
{

	/// <summary>
	/// Passes every conversion to the wrapped encoding and differs only in the preamble. The
	/// one-argument constructor hides it, so a StreamWriter built with this encoding writes no
	/// byte-order mark.
	/// </summary>
	internal class ForwardingEncoding : Encoding
	{
		public ForwardingEncoding(Encoding a, bool b)
		{
			_inner = a;
			_emitPreamble = b;
		}

		internal ForwardingEncoding(Encoding a) : this(a, false)
		{
		}

		public override byte[] GetPreamble()
		{
			if (_emitPreamble)
			{
				return _inner.GetPreamble();
			}
			return CommonBase.EmptyBytes;
		}

		public override int GetByteCount(char[] chars, int index, int count)
		{
			return _inner.GetByteCount(chars, index, count);
		}

		public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
		{
			return _inner.GetBytes(chars, charIndex, charCount, bytes, byteIndex);
		}

		public override int GetCharCount(byte[] bytes, int index, int count)
		{
			return _inner.GetCharCount(bytes, index, count);
		}

		public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex
			)
		{
			return _inner.GetChars(bytes, byteIndex, byteCount, chars, charIndex);
		}

		public override int GetMaxByteCount(int charCount)
		{
			return _inner.GetMaxByteCount(charCount);
		}

		public override int GetMaxCharCount(int byteCount)
		{
			return _inner.GetMaxCharCount(byteCount);
		}

		private Encoding _inner;
		private bool _emitPreamble;
	}
}

namespace AeadCipher
{

	/// <summary>
	/// Keeps a pattern string and its options; every call goes through the static Regex methods,
	/// and CultureInvariant is always added.
	/// </summary>
	internal class RegexPattern
	{
		public RegexPattern(string a) : this(a, None)
		{
		}

		private string _pattern = "";
		public RegexPattern(string p, int o)
		{
			_options = RegexOptions.None;
			if ((o & CultureInvariant) == CultureInvariant)
			{
				_options |= RegexOptions.Singleline;
			}
			else if ((o & IgnoreCase) == IgnoreCase)
			{
				_options |= RegexOptions.Multiline;
			}
			if ((o & Multiline) == Multiline)
			{
				_options |= RegexOptions.IgnoreCase;
			}
			_options |= RegexOptions.CultureInvariant;
			_pattern = p;
		}

		public string GetPattern()
		{
			return _pattern;
		}

		public bool IsMatch(string a)
		{
			return Regex.IsMatch(a, _pattern, _options);
		}

		public MatchEnumerator MatchAll(string a)
		{
			return new MatchEnumerator(a, Regex.Matches(a, _pattern, _options));
		}

		/// <summary>
		/// Returns a unchanged when nothing matches; otherwise every match is replaced, with c in
		/// Match.Result syntax, so $1 refers to group 1. The HasMatch check is needed because
		/// ReplaceAll starts from a current match.
		/// </summary>
		public static string ReplacePattern(string a, string b, string c)
		{
			RegexPattern d = new RegexPattern(b, None);
			MatchEnumerator e = d.MatchAll(a);
			if (!e.HasMatch())
			{
				return a;
			}
			return e.ReplaceAll(c);
		}

		public const int None = 0;
		public const int CultureInvariant = 1;
		public const int IgnoreCase = 2;
		public const int Multiline = 4;
		private RegexOptions _options;
	}
}

namespace AeadCipher
{

	/// <summary>
	/// Steps through a MatchCollection, keeping the start and end of the current match and the end
	/// of the one before, so the text between matches can be rebuilt.
	/// </summary>
	internal class MatchEnumerator
	{
		public MatchEnumerator(string a, MatchCollection b)
		{
			_input = a;
			_matches = b;
			// Reset moves to the first match, so after construction that match is already current.
			Reset();
		}

		public bool HasMatch()
		{
			return _success;
		}

		public bool MoveNext()
		{
			bool a = false;
			if (_matches != null)
			{
				a = _index < _matches.Count;
				if (a)
				{
					_match = _matches[_index++];
					_lastEnd = _matchEnd;
					_matchStart = _match.Index;
					_matchEnd = _matchStart + _match.Length;
				}
				else
				{
					// At the end _match becomes null but _matchEnd keeps the last match's end,
					// which GetTrailingText relies on.
					_match = null;
				}
			}
			return a;
		}

		public bool IsSuccess()
		{
			return _match != null;
		}

		public bool IsGroupEmpty(int a)
		{
			string b = GetGroupValue(a);
			return (b == null) || (b.Length == 0);
		}

		public string GetGroupValue(int a)
		{
			return _match.Groups[a].Value;
		}

		public void Reset()
		{
			_index = 0;
			_match = null;
			_matchStart = 0;
			_matchEnd = 0;
			_lastEnd = 0;
			_success = MoveNext();
		}

		public string GetPrecedingText()
		{
			return BufferHelper.SubstringRange(_input, _lastEnd, _matchStart);
		}

		public void AppendReplacement(Transport.Streams.TextBuilder a, string b)
		{
			a.Append(_match.Result(b));
		}

		public string GetReplacement(string a)
		{
			Transport.Streams.TextBuilder b = new Transport.Streams.TextBuilder();
			AppendReplacement(b, a);
			return b.GetText();
		}

		public string GetTrailingText()
		{
			return BufferHelper.SubstringFrom(_input, _matchEnd);
		}

		/// <summary>
		/// Needs at least one match, as it uses the current first match without testing it.
		/// Example: input "a1b2c", pattern \d and replacement # append "a", "#", "b", "#" and then
		/// the trailing "c", giving "a#b#c". The final Reset leaves the first match current again.
		/// </summary>
		public void AppendReplacements(Transport.Streams.TextBuilder a, string b)
		{
			Reset();
			do
			{
				a.Append(GetPrecedingText());
				AppendReplacement(a, b);
			}
			while (MoveNext());
			a.Append(GetTrailingText());
			Reset();
		}

		public string ReplaceAll(string a)
		{
			Transport.Streams.TextBuilder b = new Transport.Streams.TextBuilder();
			AppendReplacements(b, a);
			return b.GetText();
		}

		private MatchCollection _matches;
		private int _index;
		private Match _match;
		private int _matchStart;
		private int _matchEnd;
		private int _lastEnd;
		private bool _success;
		private string _input = "";
	}
}

namespace AeadCipher
{

	/// <summary>
	/// Clone is a shallow MemberwiseClone, so reference fields are shared between copy and
	/// original; CopyFrom does nothing unless overridden, and GetDisplayName returns null.
	/// </summary>
	public abstract class CloneableBase : CommonBase, System.ICloneable
	{
		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public override bool Equals(object a)
		{
			return base.Equals(a);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public virtual string GetDisplayName()
		{
			return null;
		}

		public virtual void CopyFrom(CloneableBase a)
		{
		}

		protected CloneableBase()
		{
		}
	}
}
