using System;
using System.IO;
using System.Text;
using SBMIMEStream;

// Written from its callers (TElMessage, TElMessageHeaderField, TElMailAddressList, the part classes): the SBMIME unit's __Global
// and parse types, absent from the first commit. Header text is held as 8-bit strings (one byte per character) until decoded.
namespace SBMIME
{
	/// <summary>A parameter of a header field ("charset=utf-8"); kept boxed in the field's list.</summary>
	public struct TElFieldParam
	{
		public string Name;
		public string Value;

		public void Dispose()
		{
			Name = null;
			Value = null;
		}
	}

	/// <summary>The state of the header lexers: Source is read from SouceOffset + Offset; Length is the text length.</summary>
	public struct TElParseContext
	{
		public string Source;
		public int SouceOffset;
		public int Offset;
		public int Length;
		public TElParseState State;
		public int FirstBodyIndex;
		public string tmpStr;
	}

	public static partial class __Global
	{
		public static readonly Random Random = new Random();

		/// <summary>The part handler classes the parser tries on each part (the S/MIME units register theirs).</summary>
		public static readonly TElRegisteredMessagePartHandlers RegisteredMessagePartHandlers = new TElRegisteredMessagePartHandlers();

		private static bool bIsInit;

		/// <summary>The unit's registration: the charset tables the converter reads.</summary>
		public static void Initialize()
		{
			if (bIsInit) return;
			SBChSConvCharsets.__Global.Initialize();
			bIsInit = true;
		}

		/// <summary>Mode 0 reads a header field (zero-based source, field name first); mode 1 an address list (the lexer reads
		/// Source[TokenPos - 1], so positions start at 1).</summary>
		public static void InitParseContext(ref TElParseContext Context, string Source, int Mode)
		{
			Context.Source = Source ?? "";
			Context.SouceOffset = Mode == 0 ? 0 : 1;
			Context.Offset = 0;
			Context.Length = Context.Source.Length;
			Context.State = Mode == 0 ? TElParseState.psFieldName : TElParseState.psMain;
			Context.FirstBodyIndex = -1;
			Context.tmpStr = "";
		}

		/// <summary>The trial's tick check of a time-limited build; only called when GetTimeLen is not 1.</summary>
		public static void TickCounter()
		{
			throw new SBBaseClasses.EElLicenseError("This build is not time-limited");
		}

		public static bool WideSameText(string S1, string S2)
		{
			return string.Equals(S1 ?? "", S2 ?? "", StringComparison.OrdinalIgnoreCase);
		}

		public static bool IsTabOrSpace(char C)
		{
			return C == ' ' || C == '\t';
		}

		public static bool IsCRLF(string S, int Index, int Length)
		{
			return S != null && Index >= 0 && Index + 1 < Math.Min(Length, S.Length) && S[Index] == '\r' && S[Index + 1] == '\n';
		}

		public static bool IsInQuotationMarks(string S)
		{
			return S != null && S.Length >= 2 && S[0] == '"' && S[S.Length - 1] == '"';
		}

		/// <summary>Quotes S ('"', '\' escaped) unless it is quoted already.</summary>
		public static void SetInQuotationMarks(ref string S)
		{
			if (IsInQuotationMarks(S)) return;
			S = "\"" + (S ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		/// <summary>Removes enclosing quotes and their escapes.</summary>
		public static void DeleteQuotationMarks(ref string S)
		{
			if (!IsInQuotationMarks(S)) return;
			string inner = S.Substring(1, S.Length - 2);
			StringBuilder sb = new StringBuilder(inner.Length);
			for (int i = 0; i < inner.Length; i++)
			{
				if (inner[i] == '\\' && i + 1 < inner.Length) i++;
				sb.Append(inner[i]);
			}
			S = sb.ToString();
		}

		/// <summary>Angle brackets: "&lt;id@host&gt;".</summary>
		public static bool IsInParentheses(string S)
		{
			S = (S ?? "").Trim();
			return S.Length >= 2 && S[0] == '<' && S[S.Length - 1] == '>';
		}

		public static void DeleteParentheses(ref string S)
		{
			string t = (S ?? "").Trim();
			if (t.Length >= 2 && t[0] == '<' && t[t.Length - 1] == '>') S = t.Substring(1, t.Length - 2);
		}

		public static void DeleteWhitespaces(ref string S)
		{
			if (string.IsNullOrEmpty(S)) return;
			StringBuilder sb = new StringBuilder(S.Length);
			foreach (char c in S) if (!char.IsWhiteSpace(c)) sb.Append(c);
			S = sb.ToString();
		}

		/// <summary>Fields whose body is free text (RFC 5322 unstructured): no parameters, quotes kept.</summary>
		public static bool IsUnstructuredField(string Name)
		{
			return WideSameText(Name, "Subject") || WideSameText(Name, "Comments") || WideSameText(Name, "Content-Description") || WideSameText(Name, "X-Mailer");
		}

		private static readonly string[] AddressFields = { "From", "Sender", "Reply-To", "To", "CC", "BCC", "Disposition-Notification-To", "Return-Receipt-To" };

		/// <summary>Address fields, with their "Resent-" forms unless OnlyOriginal.</summary>
		public static bool IsAddressListField(string Name, bool OnlyOriginal)
		{
			string n = Name ?? "";
			if (!OnlyOriginal && n.StartsWith("Resent-", StringComparison.OrdinalIgnoreCase)) n = n.Substring(7);
			foreach (string f in AddressFields) if (WideSameText(n, f)) return true;
			return false;
		}

		/// <summary>Text with characters outside printable ASCII needs an encoded word.</summary>
		public static bool IsEncodingRequired(string S)
		{
			if (S == null) return false;
			foreach (char c in S) if (c > 126 || (c < 32 && c != '\t')) return true;
			return false;
		}

		/// <summary>Characters on the last line of S (after its last CRLF).</summary>
		public static int GetCharCount(byte[] S)
		{
			if (S == null) return 0;
			for (int i = S.Length - 1; i > 0; i--)
				if (S[i] == 0x0a && S[i - 1] == 0x0d) return S.Length - i - 1;
			return S.Length;
		}

		public static string GetContentTypePart(string ContentType)
		{
			string s = ContentType ?? "";
			int p = s.IndexOf('/');
			return (p < 0 ? s : s.Substring(0, p)).Trim();
		}

		public static string GetContentSubTypePart(string ContentType)
		{
			string s = ContentType ?? "";
			int p = s.IndexOf('/');
			if (p < 0) return "";
			s = s.Substring(p + 1);
			int q = s.IndexOf(';');
			return q < 0 ? s : s.Substring(0, q);
		}

		/// <summary>Reads the header block from Source: its lines up to the empty line, which is consumed (the stream is left at
		/// the body); at most MaxSize bytes. The result ends with the last field's CRLF.</summary>
		public static byte[] GetHeaderFromStream(Stream Source)
		{
			return GetHeaderFromStream(Source, 32768);
		}

		public static byte[] GetHeaderFromStream(Stream Source, int MaxSize)
		{
			MemoryStream m = new MemoryStream();
			int b, prev = -1, lineLen = 0;
			while ((MaxSize <= 0 || m.Length < MaxSize) && (b = Source.ReadByte()) >= 0)
			{
				if (b == 0x0a && prev == 0x0d)
				{
					if (lineLen == 1) break; // the empty line: only its CR was stored
					m.WriteByte((byte)b);
					lineLen = 0;
				}
				else
				{
					m.WriteByte((byte)b);
					lineLen++;
				}
				prev = b;
			}
			byte[] r = m.ToArray();
			if (lineLen == 1 && r.Length > 0 && r[r.Length - 1] == 0x0d) Array.Resize(ref r, r.Length - 1);
			return r;
		}

		/// <summary>Decodes RFC 2047 encoded words ("=?charset?B|Q?text?=") in S; other 8-bit text is read in Charset. With
		/// IgnoreNativeCharset the words' own charsets give way to Charset. A word that does not decode stays as it is and sets
		/// ParseResult to 1.</summary>
		public static string ConvertString(string S, string Charset, bool IgnoreNativeCharset, ref int ParseResult)
		{
			if (string.IsNullOrEmpty(S)) return S ?? "";
			StringBuilder sb = new StringBuilder();
			int i = 0; bool lastWasWord = false;
			while (i < S.Length)
			{
				int start = S.IndexOf("=?", i, StringComparison.Ordinal);
				if (start < 0) { Append8Bit(sb, S.Substring(i), Charset, lastWasWord); break; }
				int q1 = S.IndexOf('?', start + 2);
				int q2 = q1 < 0 ? -1 : S.IndexOf('?', q1 + 1);
				int end = q2 < 0 ? -1 : S.IndexOf("?=", q2 + 1, StringComparison.Ordinal);
				if (end < 0 || q2 != q1 + 2) { Append8Bit(sb, S.Substring(i), Charset, lastWasWord); break; }
				string between = S.Substring(i, start - i);
				if (!(lastWasWord && between.Trim().Length == 0)) Append8Bit(sb, between, Charset, false);
				string cs = S.Substring(start + 2, q1 - start - 2);
				int star = cs.IndexOf('*');
				if (star >= 0) cs = cs.Substring(0, star); // RFC 2231 language
				char enc = char.ToUpperInvariant(S[q1 + 1]);
				string text = S.Substring(q2 + 1, end - q2 - 1);
				string useCs = IgnoreNativeCharset && !string.IsNullOrEmpty(Charset) ? Charset : cs;
				try
				{
					byte[] raw = enc == 'B' ? Convert.FromBase64String(text) : enc == 'Q' ? DecodeQ(text) : null;
					if (raw == null) throw new FormatException();
					sb.Append(SBChSConv.TPlConverter.GetCharsetEncoding(useCs).GetString(raw));
				}
				catch (Exception)
				{
					sb.Append(S, start, end + 2 - start);
					ParseResult = 1;
				}
				lastWasWord = true;
				i = end + 2;
			}
			return sb.ToString();
		}

		/// <summary>8-bit text (one byte per character) read in Charset.</summary>
		public static string ConvertString(string S, string Charset, ref int ParseResult)
		{
			if (string.IsNullOrEmpty(S) || string.IsNullOrEmpty(Charset)) return S ?? "";
			foreach (char c in S) if (c > 255) return S;
			return SBChSConv.TPlConverter.GetCharsetEncoding(Charset).GetString(SBUtils.__Global.AnsiStringOfString(S));
		}

		private static void Append8Bit(StringBuilder sb, string s, string Charset, bool afterWord)
		{
			if (s.Length == 0) return;
			bool high = false, wide = false;
			foreach (char c in s) { if (c > 127) high = true; if (c > 255) wide = true; }
			if (high && !wide && !string.IsNullOrEmpty(Charset))
			{
				int rc = 0;
				sb.Append(ConvertString(s, Charset, ref rc));
			}
			else sb.Append(s);
		}

		private static byte[] DecodeQ(string text)
		{
			MemoryStream m = new MemoryStream();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				int h;
				if (c == '_') m.WriteByte(0x20);
				else if (c == '=' && i + 2 < text.Length &&
					int.TryParse(text.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out h)) { m.WriteByte((byte)h); i += 2; }
				else m.WriteByte((byte)c);
			}
			return m.ToArray();
		}

		/// <summary>Appends the stream's text to sResult: as it is when no encoding is needed (or in the charset's bytes with
		/// he8bit), else as RFC 2047 encoded words in Charset (Q with heQuotedPrintable, B otherwise), each at most 75
		/// characters, folded unless AllowLongLines. Returns 0.</summary>
		public static int AssemblePart(TWideStringMIMEStream Stream, ref byte[] sResult, string Charset, TElConverter Conv, TElHeaderEncoding Encoding, bool AllowLongLines)
		{
			string text = Stream.WideData;
			if (!IsEncodingRequired(text))
			{
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, SBUtils.__Global.AnsiStringOfString(text));
				return 0;
			}
			string cs = string.IsNullOrEmpty(Charset) || WideSameText(Charset, "us-ascii") ? "utf-8" : Charset;
			Encoding e = SBChSConv.TPlConverter.GetCharsetEncoding(cs);
			if (Encoding == TElHeaderEncoding.he8bit)
			{
				sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, e.GetBytes(text));
				return 0;
			}
			bool q = Encoding == TElHeaderEncoding.heQuotedPrintable;
			string prefix = "=?" + cs + "?" + (q ? "Q" : "B") + "?";
			int room = Math.Max(8, 75 - prefix.Length - 2);
			StringBuilder outText = new StringBuilder();
			int pos = 0;
			while (pos < text.Length)
			{
				// the longest run of whole characters whose encoding fits one word
				int n = 1;
				while (pos + n < text.Length && EncodedLength(e.GetBytes(text.Substring(pos, n + 1)), q) <= room) n++;
				if (pos + n < text.Length && char.IsHighSurrogate(text[pos + n - 1])) n++;
				if (outText.Length > 0) outText.Append(AllowLongLines ? " " : "\r\n ");
				outText.Append(prefix).Append(EncodeWord(e.GetBytes(text.Substring(pos, n)), q)).Append("?=");
				pos += n;
			}
			sResult = SBStrUtils.__Global.SBConcatAnsiStrings(sResult, SBUtils.__Global.AnsiStringOfString(outText.ToString()));
			return 0;
		}

		private static int EncodedLength(byte[] b, bool q)
		{
			return EncodeWord(b, q).Length;
		}

		private static string EncodeWord(byte[] b, bool q)
		{
			if (!q) return Convert.ToBase64String(b);
			StringBuilder sb = new StringBuilder();
			foreach (byte x in b)
			{
				if (x == 0x20) sb.Append('_');
				else if ((x >= 'a' && x <= 'z') || (x >= 'A' && x <= 'Z') || (x >= '0' && x <= '9') || x == '!' || x == '*' || x == '+' || x == '-' || x == '/') sb.Append((char)x);
				else sb.Append('=').Append(x.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
