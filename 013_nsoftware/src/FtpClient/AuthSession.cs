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
