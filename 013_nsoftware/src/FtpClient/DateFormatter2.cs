using System;
using System.Text;
using System.Text.RegularExpressions;

namespace FtpClient {
	internal static class DateFormatter2 {
		private static readonly Regex EncodedWord = new Regex(@"=\?([^?]+)\?([BbQq])\?([^?]*)\?=(\s+(?==\?))?");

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
	internal sealed class TextEncodingState {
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
	}
}
