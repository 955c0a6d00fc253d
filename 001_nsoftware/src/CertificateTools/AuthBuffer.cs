using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Asn1Support;

namespace CertificateTools {
	// Absent NetCode engine, written from its callers (the NetCode component, and the key and directory
	// code that uses it as an encoder). Encode turns the decoded data (DecodedFile, else the input stream,
	// else DecodedData) into the encoded form of Format, Decode the reverse; the result goes to the file,
	// the output stream or the data property, and is also returned. Formats are the NetCodeFormats codes:
	// 0 UUEncode, 1 Base64, 2 quoted-printable, 3 URL, 4 JIS (ISO-2022-JP), 5 yEnc, 6 MD5, 7 SHA-1,
	// 8 hex, 9 HTML, 10 HMAC, 11 UTF-8, 12 UTF-7, 13 Base32, 14 Base64URL, 15 SHA-256, 16 Punycode.
	// Hashes and HMAC (key and algorithm from Config "HMACKey"/"HMACAlgorithm") encode to hex and
	// cannot be decoded. Progress is reported in ProgressStep percent steps.
	internal class AuthBuffer : ByteConstants {
		private byte[] decodedData = Empty;
		private byte[] encodedData = Empty;
		private string decodedFile = "", encodedFile = "", fileName = "", mode = "0755";
		private int format, progressStep = 1, fileCount, lineWidth, lineEnding = 2;
		private bool overwrite;
		private ByteStream inputStream, outputStream;
		private string hmacKey = "", hmacAlgorithm = "SHA1";

		public AuthBuffer(object owner, object syncRoot) : base(owner) {
			if (syncRoot != null) SyncRoot = syncRoot;
		}

		// ---- properties ----
		public byte[] GetDecodedData() { return decodedData; }
		public void SetDecodedData(byte[] value) { decodedData = value ?? Empty; }
		public void _Svi(byte[] value) { SetDecodedData(value); }
		public void Input(byte[] data, int offset, int count) { SetDecodedData(StringUtil.CopyRange(data, offset, count)); }
		public byte[] GetEncodedData() { return encodedData; }
		public void SetEncodedData(byte[] value) { encodedData = value ?? Empty; }
		public void _NYF(byte[] value) { SetEncodedData(value); }
		public string GetDecodedFile() { return decodedFile; }
		public void SetDecodedFile(string value) { decodedFile = value ?? ""; }
		public string GetEncodedFile() { return encodedFile; }
		public void SetEncodedFile(string value) { encodedFile = value ?? ""; }
		public string GetFileName() { return fileName; }
		public void SetFileName(string value) { fileName = value ?? ""; }
		public int GetFormat() { return format; }
		public void SetFormat(int value) {
			if (value < 0 || value > 16) throw new NativeException(202, "Invalid format.");
			format = value;
		}
		public void SetEncoding(int value) { SetFormat(value); }
		public void _toj(int value) { SetFormat(value); }
		public string GetMode() { return mode; }
		public void SetMode(string value) { mode = value ?? ""; }
		public bool GetOverwrite() { return overwrite; }
		public void SetOverwrite(bool value) { overwrite = value; }
		public int GetProgressStep() { return progressStep; }
		public void SetProgressStep(int value) { progressStep = value; }
		public int GetFileCount() { return fileCount; }
		// Characters per line of the Base64/hex output (0 = the format's default).
		public void SetLineWidth(int value) { lineWidth = value; }
		public void _2lB(int value) { SetLineWidth(value); }
		// 1 = LF, 2 = CRLF between output lines.
		public void SetLineEnding(int value) { lineEnding = value; }
		public void _CoA(int value) { SetLineEnding(value); }
		public void SetInputStream(ByteStream stream) { inputStream = stream; }
		public void SetOutputStream(ByteStream stream) { outputStream = stream; }
		public void SetProductName(string value) { }
		public void SetBuildNumber(string value) { }

		public void Reset() {
			ResetData();
			decodedFile = encodedFile = fileName = "";
			format = 0; mode = "0755"; overwrite = false; progressStep = 1;
			inputStream = outputStream = null;
		}
		public void ResetData() { decodedData = Empty; encodedData = Empty; fileCount = 0; }

		// A handler's exception during an event is recorded as the engine's error.
		public void RaiseEventError(Exception e) { OnError(e); }

		protected internal override string GetFeature(PropertyRequest request) {
			if (request.Is("HMACKey")) {
				if (request.IsGet()) return hmacKey;
				hmacKey = request.GetValue();
				return "";
			}
			if (request.Is("HMACAlgorithm")) {
				if (request.IsGet()) return hmacAlgorithm;
				hmacAlgorithm = request.GetValue();
				return "";
			}
			return base.GetFeature(request);
		}

		// ---- operations ----
		public byte[] Encode() {
			byte[] input = ReadSource(decodedFile, decodedData);
			Progress(0);
			byte[] output = EncodeBytes(input);
			encodedData = output;
			WriteTarget(encodedFile, output);
			fileCount = 1;
			Progress(100);
			return output;
		}
		public byte[] _AXh() { return Encode(); }

		public byte[] Decode() {
			byte[] input = ReadSource(encodedFile, encodedData);
			Progress(0);
			byte[] output = DecodeBytes(input);
			decodedData = output;
			WriteTarget(decodedFile, output);
			fileCount = 1;
			Progress(100);
			return output;
		}
		public byte[] _0VC() { return Decode(); }
		public void _EBb() { Decode(); }

		// The calls the mail clients' SASL steps make: SetMode picks the format, SetWrap(false) keeps the
		// result on one line, Encode(1) decodes and Encode(2) encodes the input, GetOutput is the result.
		private byte[] output = Empty;
		public void SetMode(int value) { SetFormat(value); }
		public void SetWrap(bool wrap) { SetLineWidth(wrap ? 0 : int.MaxValue); }
		public void SetInput(byte[] data) { SetDecodedData(data); SetEncodedData(data); }
		public void Encode(int operation) { output = operation == 1 ? Decode() : Encode(); }
		public byte[] GetOutput() { return output; }

		// ImapClient's mailbox names: modified UTF-7 (RFC 3501 5.1.3) when _0MI is on, plain UTF-7 otherwise.
		private bool modifiedUtf7;
		public void _0MI(bool value) { modifiedUtf7 = value; }
		public void _yVc(bool value) { SetWrap(value); }
		public string _eic(string name) { return EncodeUtf7(name); }
		public string _v0d(string name) { return DecodeUtf7(name); }

		public string EncodeUtf7(string text) {
			if (!modifiedUtf7) return Encoding.ASCII.GetString(Encoding.UTF7.GetBytes(text));
			StringBuilder result = new StringBuilder();
			int i = 0;
			while (i < text.Length) {
				char c = text[i];
				if (c >= 0x20 && c <= 0x7e) {
					result.Append(c == '&' ? "&-" : c.ToString());
					i++;
					continue;
				}
				int start = i;
				while (i < text.Length && (text[i] < 0x20 || text[i] > 0x7e)) i++;
				string run = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(text.Substring(start, i - start)));
				result.Append('&').Append(run.TrimEnd('=').Replace('/', ',')).Append('-');
			}
			return result.ToString();
		}

		// A malformed encoded run throws IOException.
		public string DecodeUtf7(string text) {
			if (!modifiedUtf7) return Encoding.UTF7.GetString(Encoding.ASCII.GetBytes(text));
			StringBuilder result = new StringBuilder();
			int i = 0;
			while (i < text.Length) {
				char c = text[i++];
				if (c != '&') {
					result.Append(c);
					continue;
				}
				int end = text.IndexOf('-', i);
				if (end < 0) throw new IOException("Invalid modified UTF-7 in \"" + text + "\".");
				string run = text.Substring(i, end - i).Replace(',', '/');
				i = end + 1;
				if (run.Length == 0) {
					result.Append('&');
					continue;
				}
				while (run.Length % 4 != 0) run += "=";
				try {
					result.Append(Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(run)));
				} catch (FormatException) {
					throw new IOException("Invalid modified UTF-7 in \"" + text + "\".");
				}
			}
			return result.ToString();
		}

		public static byte[] _SEF(byte[] data, bool upperCase) {
			string hex = StringUtil.ToHex(data);
			return StringUtil.GetBytes(upperCase ? hex : hex.ToLowerInvariant());
		}

		// A two-digit hex number at data[index], as the URL and QP decoders read it.
		public static byte ParseHexByte(byte[] data, int index) {
			return (byte)Convert.ToInt32(Encoding.ASCII.GetString(data, index, 2), 16);
		}

		private byte[] ReadSource(string file, byte[] data) {
			if (file.Length > 0) {
				try { return File.ReadAllBytes(file); }
				catch (IOException e) { throw new NativeException(e, ErrorCannotOpenFile, "Cannot open file: " + file + "."); }
			}
			if (inputStream != null) {
				MemoryStream m = new MemoryStream();
				ByteStream.ToStream(inputStream).CopyTo(m);
				return m.ToArray();
			}
			return data;
		}

		private void WriteTarget(string file, byte[] data) {
			if (file.Length > 0) {
				if (File.Exists(file) && !overwrite) throw new NativeException(FileWriteErrorCode, "File already exists: " + file + ".");
				try { File.WriteAllBytes(file, data); }
				catch (IOException e) { throw new NativeException(e, FileWriteErrorCode, "Cannot write file: " + file + "."); }
			} else if (outputStream != null) {
				outputStream.WriteBytes(data);
			}
		}

		private void Progress(int percent) {
			IProgressErrorListener l = Owner as IProgressErrorListener;
			if (l != null && progressStep > 0 && percent % progressStep == 0) l.FireProgress(percent);
		}

		private string Eol { get { return lineEnding == 1 ? "\n" : "\r\n"; } }

		private string Wrap(string s, int width) {
			if (width <= 0 || s.Length <= width) return s;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i += width) {
				if (i > 0) sb.Append(Eol);
				sb.Append(s, i, Math.Min(width, s.Length - i));
			}
			return sb.ToString();
		}

		private Encoding TextEncoding { get { return GetEncoding(); } }

		private byte[] EncodeBytes(byte[] input) {
			switch (format) {
				case 0: return StringUtil.GetBytes(UuEncode(input));
				case 1: return StringUtil.GetBytes(Wrap(Convert.ToBase64String(input), lineWidth > 0 ? lineWidth : 76));
				case 2: return StringUtil.GetBytes(QpEncode(input));
				case 3: return StringUtil.GetBytes(UrlEncode(input));
				case 4: return Encoding.GetEncoding("iso-2022-jp").GetBytes(TextEncoding.GetString(input));
				case 5: return YEncode(input);
				case 6: return Hex(MD5.Create().ComputeHash(input));
				case 7: return Hex(SHA1.Create().ComputeHash(input));
				case 8: return StringUtil.GetBytes(Wrap(StringUtil.ToHex(input), lineWidth));
				case 9: return StringUtil.GetBytes(HtmlEncode(TextEncoding.GetString(input)));
				case 10: return Hex(Hmac(input));
				case 11: return Encoding.UTF8.GetBytes(TextEncoding.GetString(input));
				case 12: return Encoding.UTF7.GetBytes(TextEncoding.GetString(input));
				case 13: return StringUtil.GetBytes(Base32Encode(input));
				case 14: return StringUtil.GetBytes(StringUtil.Base64UrlEncode(input));
				case 15: return Hex(SHA256.Create().ComputeHash(input));
				default: return StringUtil.GetBytes(new IdnMapping().GetAscii(TextEncoding.GetString(input)));
			}
		}

		private byte[] DecodeBytes(byte[] input) {
			try {
				switch (format) {
					case 0: return UuDecode(StringUtil.BytesToString(input));
					case 1: case 14: return StringUtil.Base64Decode(input);
					case 2: return QpDecode(input);
					case 3: return UrlDecode(input);
					case 4: return TextEncoding.GetBytes(Encoding.GetEncoding("iso-2022-jp").GetString(input));
					case 5: return YDecode(input);
					case 8: return StringUtil.FromHex(StringUtil.BytesToString(input).Replace("\r", "").Replace("\n", ""));
					case 9: return TextEncoding.GetBytes(System.Net.WebUtility.HtmlDecode(TextEncoding.GetString(input)));
					case 11: return TextEncoding.GetBytes(Encoding.UTF8.GetString(input));
					case 12: return TextEncoding.GetBytes(Encoding.UTF7.GetString(input));
					case 13: return Base32Decode(StringUtil.BytesToString(input));
					case 16: return TextEncoding.GetBytes(new IdnMapping().GetUnicode(StringUtil.BytesToString(input)));
				}
			} catch (FormatException e) {
				throw new NativeException(e, 301, "Invalid encoded data: " + e.Message);
			}
			throw new NativeException(202, "Decoding is not supported for this format.");
		}

		private static byte[] Hex(byte[] b) { return StringUtil.GetBytes(StringUtil.ToHex(b).ToLowerInvariant()); }

		private byte[] Hmac(byte[] input) {
			HMAC h = HMAC.Create("HMAC" + hmacAlgorithm.Replace("-", "").ToUpperInvariant());
			if (h == null) throw new NativeException(202, "Unsupported HMAC algorithm: " + hmacAlgorithm);
			h.Key = StringUtil.GetBytes(hmacKey);
			return h.ComputeHash(input);
		}

		// "begin <mode> <name>", lines of up to 45 bytes (length char + 4 chars per 3 bytes), "`", "end".
		private string UuEncode(byte[] input) {
			StringBuilder sb = new StringBuilder("begin " + mode + " " + (fileName.Length > 0 ? fileName : "data") + Eol);
			for (int i = 0; i < input.Length; i += 45) {
				int n = Math.Min(45, input.Length - i);
				sb.Append(UuChar(n));
				for (int j = 0; j < n; j += 3) {
					int b0 = input[i + j], b1 = j + 1 < n ? input[i + j + 1] : 0, b2 = j + 2 < n ? input[i + j + 2] : 0;
					sb.Append(UuChar(b0 >> 2)).Append(UuChar(((b0 << 4) | (b1 >> 4)) & 63)).Append(UuChar(((b1 << 2) | (b2 >> 6)) & 63)).Append(UuChar(b2 & 63));
				}
				sb.Append(Eol);
			}
			return sb.Append('`').Append(Eol).Append("end").Append(Eol).ToString();
		}
		private static char UuChar(int v) { return v == 0 ? '`' : (char)(v + 32); }

		private byte[] UuDecode(string text) {
			MemoryStream m = new MemoryStream();
			bool body = false;
			foreach (string raw in text.Replace("\r", "").Split('\n')) {
				if (!body) {
					if (raw.StartsWith("begin ", StringComparison.Ordinal)) {
						string[] parts = raw.Split(new char[] { ' ' }, 3);
						if (parts.Length > 1) mode = parts[1];
						if (parts.Length > 2) fileName = parts[2];
						body = true;
					}
					continue;
				}
				if (raw == "end") break;
				if (raw.Length == 0) continue;
				int n = (raw[0] - 32) & 63;
				for (int j = 1, written = 0; written < n; j += 4) {
					int c0 = Uu(raw, j), c1 = Uu(raw, j + 1), c2 = Uu(raw, j + 2), c3 = Uu(raw, j + 3);
					int[] b = { (c0 << 2) | (c1 >> 4), ((c1 << 4) | (c2 >> 2)) & 255, ((c2 << 6) | c3) & 255 };
					for (int k = 0; k < 3 && written < n; k++, written++) m.WriteByte((byte)b[k]);
				}
			}
			if (!body) throw new NativeException(301, "No \"begin\" line found in the UUEncoded data.");
			return m.ToArray();
		}
		private static int Uu(string s, int i) { return i < s.Length ? (s[i] - 32) & 63 : 0; }

		// Lines of at most 76 chars; '=' ends a soft break; '=', controls and 8-bit bytes become =XX.
		private string QpEncode(byte[] input) {
			StringBuilder sb = new StringBuilder();
			int col = 0;
			for (int i = 0; i < input.Length; i++) {
				byte b = input[i];
				if (b == 13 && i + 1 < input.Length && input[i + 1] == 10) { sb.Append("\r\n"); i++; col = 0; continue; }
				string t = (b >= 33 && b <= 126 && b != '=') || (b == ' ' && i + 1 < input.Length && input[i + 1] != 13) ? ((char)b).ToString() : "=" + b.ToString("X2");
				if (col + t.Length > 75) { sb.Append("=\r\n"); col = 0; }
				sb.Append(t);
				col += t.Length;
			}
			return sb.ToString();
		}
		private static byte[] QpDecode(byte[] input) {
			MemoryStream m = new MemoryStream();
			for (int i = 0; i < input.Length; i++) {
				if (input[i] != '=') { m.WriteByte(input[i]); continue; }
				if (i + 1 < input.Length && (input[i + 1] == 13 || input[i + 1] == 10)) {
					i += input[i + 1] == 13 && i + 2 < input.Length && input[i + 2] == 10 ? 2 : 1;
				} else if (i + 2 < input.Length) {
					m.WriteByte(ParseHexByte(input, i + 1));
					i += 2;
				}
			}
			return m.ToArray();
		}

		// Letters, digits and -_.* stay, space becomes '+', every other byte %XX.
		private static string UrlEncode(byte[] input) {
			StringBuilder sb = new StringBuilder();
			foreach (byte b in input) {
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
				else if (c == ' ') sb.Append('+');
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
		private static byte[] UrlDecode(byte[] input) {
			MemoryStream m = new MemoryStream();
			for (int i = 0; i < input.Length; i++) {
				if (input[i] == '+') m.WriteByte(32);
				else if (input[i] == '%' && i + 2 < input.Length) { m.WriteByte(ParseHexByte(input, i + 1)); i += 2; }
				else m.WriteByte(input[i]);
			}
			return m.ToArray();
		}

		private static string HtmlEncode(string s) {
			StringBuilder sb = new StringBuilder();
			foreach (char c in s) {
				if (c == '<') sb.Append("&lt;");
				else if (c == '>') sb.Append("&gt;");
				else if (c == '&') sb.Append("&amp;");
				else if (c == '"') sb.Append("&quot;");
				else if (c > 126) sb.Append("&#").Append((int)c).Append(';');
				else sb.Append(c);
			}
			return sb.ToString();
		}

		// yEnc: each byte + 42; NUL, LF, CR and '=' escaped as '=' + (byte + 64); lines of 128.
		private byte[] YEncode(byte[] input) {
			MemoryStream m = new MemoryStream();
			WriteAscii(m, "=ybegin line=128 size=" + input.Length + " name=" + (fileName.Length > 0 ? fileName : "data") + "\r\n");
			int col = 0;
			foreach (byte b in input) {
				byte e = (byte)(b + 42);
				if (e == 0 || e == 10 || e == 13 || e == '=') { m.WriteByte((byte)'='); e = (byte)(e + 64); col++; }
				m.WriteByte(e);
				if (++col >= 128) { WriteAscii(m, "\r\n"); col = 0; }
			}
			if (col > 0) WriteAscii(m, "\r\n");
			WriteAscii(m, "=yend size=" + input.Length + "\r\n");
			return m.ToArray();
		}
		private byte[] YDecode(byte[] input) {
			MemoryStream m = new MemoryStream();
			string text = StringUtil.BytesToString(input);
			int begin = text.IndexOf("=ybegin", StringComparison.Ordinal);
			if (begin < 0) throw new NativeException(301, "No \"=ybegin\" line found in the yEncoded data.");
			int nameAt = text.IndexOf(" name=", begin, StringComparison.Ordinal);
			int lineEnd = text.IndexOf('\n', begin);
			if (nameAt > 0 && nameAt < lineEnd) fileName = text.Substring(nameAt + 6, lineEnd - nameAt - 6).TrimEnd('\r');
			int end = text.IndexOf("=yend", lineEnd, StringComparison.Ordinal);
			if (end < 0) end = input.Length;
			for (int i = lineEnd + 1; i < end; i++) {
				byte b = input[i];
				if (b == 13 || b == 10) continue;
				if (b == '=') b = (byte)(input[++i] - 64);
				m.WriteByte((byte)(b - 42));
			}
			return m.ToArray();
		}
		private static void WriteAscii(MemoryStream m, string s) { byte[] b = Encoding.ASCII.GetBytes(s); m.Write(b, 0, b.Length); }

		private const string Base32Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
		private static string Base32Encode(byte[] input) {
			StringBuilder sb = new StringBuilder();
			int buffer = 0, bits = 0;
			foreach (byte b in input) {
				buffer = (buffer << 8) | b; bits += 8;
				while (bits >= 5) { sb.Append(Base32Alphabet[(buffer >> (bits - 5)) & 31]); bits -= 5; }
			}
			if (bits > 0) sb.Append(Base32Alphabet[(buffer << (5 - bits)) & 31]);
			while (sb.Length % 8 != 0) sb.Append('=');
			return sb.ToString();
		}
		private static byte[] Base32Decode(string text) {
			MemoryStream m = new MemoryStream();
			int buffer = 0, bits = 0;
			foreach (char c in text.ToUpperInvariant()) {
				if (c == '=' || char.IsWhiteSpace(c)) continue;
				int v = Base32Alphabet.IndexOf(c);
				if (v < 0) throw new FormatException("Invalid Base32 character '" + c + "'.");
				buffer = (buffer << 5) | v; bits += 5;
				if (bits >= 8) { m.WriteByte((byte)(buffer >> (bits - 8))); bits -= 8; }
			}
			return m.ToArray();
		}
	}
}
