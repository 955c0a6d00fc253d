using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// Splits an IMAP response into its tokens: atoms (with any [...] section), quoted strings,
	/// literals ({n} CRLF and n bytes) and parenthesised lists. Built with strip set, the outer
	/// parentheses of the data are dropped first.
	/// </summary>
	internal sealed class ResponseTokenizer {
		private readonly byte[] data;
		private int pos, end;

		public ResponseTokenizer(byte[] data) : this(data, false) {
		}

		public ResponseTokenizer(byte[] data, bool strip) {
			this.data = data ?? ISyncRootProvider.EmptyBytes;
			end = this.data.Length;
			if (strip) {
				Skip();
				if (pos < end && this.data[pos] == '(') {
					int close = GroupEnd(pos);
					pos++;
					end = close - 1;
				}
			}
		}

		/// <summary>Whether another token follows.</summary>
		public bool q() {
			Skip();
			return pos < end;
		}

		/// <summary>The next token; a list comes without its parentheses.</summary>
		public byte[] S() {
			return S(true);
		}

		/// <summary>The next token (empty at the end); a list keeps its parentheses unless strip is set.</summary>
		public byte[] S(bool strip) {
			Skip();
			if (pos >= end) return ISyncRootProvider.EmptyBytes;
			int start = pos;
			byte c = data[pos];
			if (c == '"') {
				MemoryStream text = new MemoryStream();
				for (pos++; pos < end && data[pos] != '"'; pos++) {
					if (data[pos] == '\\' && pos + 1 < end) pos++;
					text.WriteByte(data[pos]);
				}
				pos++;
				return text.ToArray();
			}
			if (c == '{') {
				int close = Array.IndexOf(data, (byte) '}', pos, end - pos);
				int length = int.Parse(Encoding.ASCII.GetString(data, pos + 1, close - pos - 1));
				pos = close + 1;
				if (pos < end && data[pos] == '\r') pos++;
				if (pos < end && data[pos] == '\n') pos++;
				length = Math.Min(length, end - pos);
				byte[] literal = ByteArrayHelper.substring(data, pos, length);
				pos += length;
				return literal;
			}
			if (c == '(') {
				pos = GroupEnd(pos);
				return strip ? ByteArrayHelper.substring(data, start + 1, pos - start - 2) : ByteArrayHelper.substring(data, start, pos - start);
			}
			int depth = 0;
			while (pos < end && (depth > 0 || (data[pos] != ' ' && data[pos] != '(' && data[pos] != ')'))) {
				if (data[pos] == '[') depth++;
				else if (data[pos] == ']') depth--;
				pos++;
			}
			if (pos == start) pos++;
			return ByteArrayHelper.substring(data, start, pos - start);
		}

		/// <summary>The last token of the data.</summary>
		public byte[] e() {
			byte[] last = ISyncRootProvider.EmptyBytes;
			while (q()) last = S(false);
			return last;
		}

		/// <summary>The token's bytes from the offset, added to the output.</summary>
		public static void S(byte[] token, int offset, BodyEncoder output) {
			output.Append(ByteArrayHelper.substring(token, offset, token.Length - offset));
		}

		/// <summary>
		/// A string as an IMAP argument: quoted (quotes and backslashes escaped) when it is empty or
		/// holds a space or a special character, or always when asAtom is false.
		/// </summary>
		public static string S(string text, bool asAtom) {
			text = text ?? "";
			if (asAtom && text.Length > 0 && text.IndexOfAny(" \t\"\\(){%*]".ToCharArray()) < 0) return text;
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		private void Skip() {
			while (pos < end && (data[pos] == ' ' || data[pos] == '\r' || data[pos] == '\n')) pos++;
		}

		/// <summary>The index after the ')' that closes the list opening at start.</summary>
		private int GroupEnd(int start) {
			int depth = 0, k = start;
			while (k < end) {
				byte c = data[k];
				if (c == '"') {
					for (k++; k < end && data[k] != '"'; k++) if (data[k] == '\\') k++;
				} else if (c == '{') {
					int close = Array.IndexOf(data, (byte) '}', k, end - k);
					int length;
					if (close > 0 && int.TryParse(Encoding.ASCII.GetString(data, k + 1, close - k - 1), out length)) {
						k = close + 1;
						if (k < end && data[k] == '\r') k++;
						if (k < end && data[k] == '\n') k++;
						k += length - 1;
					}
				} else if (c == '(') {
					depth++;
				} else if (c == ')') {
					if (--depth == 0) return k + 1;
				}
				k++;
			}
			return end;
		}
	}
}
