using System;
using System.Text;
using System.Text.RegularExpressions;

namespace FtpClient {
	internal class DateFormatter2 {
		// An instance is a point in time (ms since 1970, UTC): a deadline, or a file's time.
		private long time;

		public DateFormatter2() {
			time = sk();
		}

		public DateFormatter2(long milliseconds) {
			time = milliseconds;
		}

		/// <summary>Now, in ms since 1970 (UTC).</summary>
		public static long sk() {
			return (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000;
		}

		/// <summary>Moved on by the given seconds, or milliseconds.</summary>
		public DateFormatter2 X(int seconds) {
			time += seconds * 1000L;
			return this;
		}

		public DateFormatter2 o(int milliseconds) {
			time += milliseconds;
			return this;
		}

		/// <summary>The milliseconds from the given time to this one.</summary>
		public long N(long now) {
			return time - now;
		}

		/// <summary>The time as yyyyMMddHHmmss (UTC), the form FTP's MDTM/MFMT use.</summary>
		public string w(string unused) {
			return new DateTime(time * 10000 + 621355968000000000L, DateTimeKind.Utc).ToString("yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>A date formatted with the given pattern.</summary>
		public static string X(DateTime date, string format) {
			return date.ToString(format, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static readonly Regex EncodedWord = new Regex(@"=\?([^?]+)\?([BbQq])\?([^?]*)\?=(\s+(?==\?))?");

		public static string A(string header) {
			return DecodeHeader(header);
		}

		/// <summary>The current time as a mail Date header writes it (RFC 2822).</summary>
		public static string sE() {
			DateTimeOffset now = DateTimeOffset.Now;
			string zone = now.ToString("zzz", System.Globalization.CultureInfo.InvariantCulture).Replace(":", "");
			return now.ToString("ddd, dd MMM yyyy HH:mm:ss ", System.Globalization.CultureInfo.InvariantCulture) + zone;
		}

		/// <summary>Decodes the RFC 2047 encoded words of a header value ("=?charset?B|Q?text?=").</summary>
		public static string DecodeHeader(string value) {
			return EncodedWord.Replace(value, delegate (Match m) {
				try {
					Encoding encoding = Encoding.GetEncoding(m.Groups[1].Value);
					string text = m.Groups[3].Value;
					byte[] bytes;
					if (m.Groups[2].Value.ToUpperInvariant() == "B") {
						bytes = Convert.FromBase64String(text);
					} else {
						var data = new System.IO.MemoryStream();
						for (int i = 0; i < text.Length; i++) {
							if (text[i] == '_') data.WriteByte(32);
							else if (text[i] == '=' && i + 2 < text.Length) { data.WriteByte(Convert.ToByte(text.Substring(i + 1, 2), 16)); i += 2; }
							else data.WriteByte((byte) text[i]);
						}
						bytes = data.ToArray();
					}
					return encoding.GetString(bytes);
				} catch (Exception) {
					return m.Value;
				}
			});
		}
	}

	/// <summary>
	/// The charset a connection decodes text with: set for an action, or taken from a
	/// Content-Type header's charset parameter.
	/// </summary>
	internal sealed partial class TextEncodingState {
		private string charset = "";

		public void Reset() {
			charset = "";
		}

		public void SetCharset(string value) {
			charset = value ?? "";
		}

		public string GetCharset() {
			return charset;
		}

		public void SetContentType(string contentType) {
			Match m = Regex.Match(contentType, "charset\\s*=\\s*\"?([^\";\\s]+)", RegexOptions.IgnoreCase);
			if (m.Success) charset = m.Groups[1].Value;
		}

		public string Decode(byte[] data) {
			Encoding encoding = Encoding.GetEncoding(28591);
			if (charset.Length > 0) {
				try { encoding = Encoding.GetEncoding(charset); } catch (ArgumentException) { }
			}
			return encoding.GetString(data);
		}

		public string DecodeHeader(string value) {
			return DateFormatter2.DecodeHeader(value);
		}

		public string C() {
			return charset;
		}

		public string u() {
			return charset;
		}

		public string j() {
			return charset;
		}

		public string o(byte[] data, int offset, int count) {
			return Decode(ByteArrayHelper.substring(data, offset, count));
		}

		public string T(string header) {
			return DecodeHeader(header);
		}

		/// <summary>The charset the protocol trail is shown in (null: the connection's).</summary>
		public void N(string value) {
			trailCharset = value;
		}

		private string trailCharset;

		public string X(byte[] data) {
			return Decode(data);
		}

		/// <summary>The text in the charset (Latin-1 when none is set).</summary>
		public byte[] e(string text) {
			try {
				return (charset.Length == 0 ? Encoding.GetEncoding(28591) : Encoding.GetEncoding(charset)).GetBytes(text);
			} catch (ArgumentException ex) {
				throw new EngineException2(ex);
			}
		}

		/// <summary>
		/// A header line: the words of the value that are not plain ASCII become RFC 2047 encoded
		/// words (base64 in the charset, UTF-8 when none is set), then the line is folded.
		/// </summary>
		public string j(string name, string value, int maxLength) {
			string[] words = value.Split(' ');
			for (int i = 0; i < words.Length; i++) {
				if (Regex.IsMatch(words[i], "^[\x20-\x7e]*$")) continue;
				string cs = charset.Length == 0 ? "UTF-8" : charset;
				words[i] = "=?" + cs + "?B?" + Convert.ToBase64String(Encoding.GetEncoding(cs).GetBytes(words[i])) + "?=";
			}
			return V(name + string.Join(" ", words), maxLength);
		}

		/// <summary>Folds a header line before a space so that no line is longer than maxLength.</summary>
		public string V(string line, int maxLength) {
			if (maxLength <= 0 || line.Length <= maxLength) return line;
			StringBuilder result = new StringBuilder();
			int lineLength = 0;
			foreach (string word in line.Split(' ')) {
				if (lineLength > 0 && lineLength + 1 + word.Length > maxLength) {
					result.Append("\r\n");
					lineLength = 0;
				}
				if (result.Length > 0) { result.Append(' '); lineLength++; }
				result.Append(word);
				lineLength += word.Length;
			}
			return result.ToString();
		}
	}
}
