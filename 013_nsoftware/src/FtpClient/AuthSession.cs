using System;
using System.Security.Cryptography;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// The encoder the credential builders share: format 1 is base64, 6 an MD5 digest (encode
	/// only), 8 hex. Run(1) decodes the encoded input, Run(2) encodes the decoded input.
	/// </summary>
	internal sealed class AuthSession {
		private int format;
		private bool raiseEvents = true;
		private byte[] encodedInput, decodedInput, encodedOutput, decodedOutput;

		public AuthSession(object owner, object syncRoot) {
		}

		public void SetRaiseEvents(bool value) {
			raiseEvents = value;
		}

		public void SetFormat(int value) {
			format = value;
		}

		public void SetEncodedInput(byte[] value) {
			encodedInput = value;
		}

		public void SetDecodedInput(byte[] value) {
			decodedInput = value;
		}

		public byte[] GetEncodedOutput() {
			return encodedOutput;
		}

		public byte[] GetDecodedOutput() {
			return decodedOutput;
		}

		// The same under the names SmtpMailer calls them.
		public void S(int value) { SetFormat(value); }
		public void BS(bool value) { SetRaiseEvents(value); }
		public void B(byte[] value) { SetDecodedInput(value); }
		public void BB(int action) { Run(action); }
		public byte[] o() { return GetEncodedOutput(); }
		public void i(byte[] value) { SetEncodedInput(value); }
		public void C(bool value) { SetRaiseEvents(value); }
		public void F(bool value) { SetRaiseEvents(value); }

		/// <summary>A mailbox name in IMAP's modified UTF-7 (RFC 3501): other than printable ASCII goes as "&amp;" base64 of UTF-16 "-", "&amp;" as "&amp;-".</summary>
		public string Bl(string name) {
			StringBuilder result = new StringBuilder();
			for (int k = 0; k < name.Length; ) {
				char c = name[k];
				if (c >= 0x20 && c <= 0x7e) {
					result.Append(c == '&' ? "&-" : c.ToString());
					k++;
					continue;
				}
				int start = k;
				while (k < name.Length && (name[k] < 0x20 || name[k] > 0x7e)) k++;
				string run = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(name.Substring(start, k - start))).TrimEnd('=').Replace('/', ',');
				result.Append('&').Append(run).Append('-');
			}
			return result.ToString();
		}

		/// <summary>A modified UTF-7 mailbox name decoded.</summary>
		public string BK(string name) {
			StringBuilder result = new StringBuilder();
			for (int k = 0; k < name.Length; k++) {
				int close;
				if (name[k] != '&' || (close = name.IndexOf('-', k)) < 0) {
					result.Append(name[k]);
					continue;
				}
				string run = name.Substring(k + 1, close - k - 1).Replace(',', '/');
				if (run.Length == 0) {
					result.Append('&');
				} else {
					run = run.PadRight(run.Length + (4 - run.Length % 4) % 4, '=');
					result.Append(Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(run)));
				}
				k = close;
			}
			return result.ToString();
		}
		public byte[] T() { return GetDecodedOutput(); }

		public void Run(int action) {
			if (action == 1) decodedOutput = Decode(format, encodedInput);
			else encodedOutput = Encode(format, decodedInput);
		}

		public static byte[] Encode(int format, byte[] data) {
			switch (format) {
			case 1:
				return Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
			case 6:
				using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
			case 8:
				StringBuilder hex = new StringBuilder(data.Length * 2);
				foreach (byte b in data) hex.Append(b.ToString("x2"));
				return Encoding.ASCII.GetBytes(hex.ToString());
			default:
				throw new EngineException2(10000, "Unsupported encoding format " + format + ".");
			}
		}

		public static byte[] Decode(int format, byte[] data) {
			switch (format) {
			case 1:
				return Convert.FromBase64String(Encoding.ASCII.GetString(data));
			case 8:
				byte[] result = new byte[data.Length / 2];
				for (int i = 0; i < result.Length; i++) result[i] = q(data, i * 2);
				return result;
			default:
				throw new EngineException2(10000, "Unsupported decoding format " + format + ".");
			}
		}

		/// <summary>The byte written as two hex digits at the index.</summary>
		public static byte q(byte[] data, int index) {
			return Convert.ToByte(Encoding.ASCII.GetString(data, index, 2), 16);
		}
	}
}
