// Written from its callers (SBX509, SBCRL, SBPKCS10 and the SSH/XML/DomainKeys code's use of the same calls): the SBEncoding unit
// is absent from the first commit. Only the base64 members the X.509 path calls. The decoders follow the callers' two-pass
// convention: OutSize is the room given; when it is too small it is set to the size needed. Return 0 on success, else
// 1 (too small) or 2 (not base64); the callers test only for 0.
using System;
using System.Text;

namespace SBEncoding
{
	public partial class __Global
	{
		public static int Base64Decode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			return Base64Decode(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, ref OutBuffer, 0, ref OutSize);
		}

		public static int Base64Decode(byte[] InBuffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			return Decode(Encoding.ASCII.GetString(InBuffer ?? new byte[0], StartIndex, Size), ref OutBuffer, OutStartIndex, ref OutSize);
		}

		/// <summary>Decodes base64 text held as UTF-16 (little-endian) characters.</summary>
		public static int Base64UnicodeDecode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
		{
			return Base64UnicodeDecode(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length, ref OutBuffer, 0, ref OutSize);
		}

		public static int Base64UnicodeDecode(byte[] InBuffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			return Decode(Encoding.Unicode.GetString(InBuffer ?? new byte[0], StartIndex, Size), ref OutBuffer, OutStartIndex, ref OutSize);
		}

		/// <summary>Base64 text of Buffer; with WrapLines, broken into 64-character lines by CRLF (as PEM bodies are).</summary>
		public static string Base64EncodeArray(byte[] Buffer, bool WrapLines)
		{
			string S = Convert.ToBase64String(Buffer ?? new byte[0]);
			if (!WrapLines)
				return S;
			var sb = new StringBuilder();
			for (int i = 0; i < S.Length; i += 64)
				sb.Append(i > 0 ? "\r\n" : "").Append(S, i, Math.Min(64, S.Length - i));
			return sb.ToString();
		}

		static int Decode(string Text, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
		{
			var sb = new StringBuilder(Text.Length);
			foreach (char c in Text)
			{
				if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '+' || c == '/' || c == '=')
					sb.Append(c);
				else if (!char.IsWhiteSpace(c) && c != '\0' && c != '\uFEFF')
					return 2;
			}
			byte[] data;
			try
			{
				data = Convert.FromBase64String(sb.ToString());
			}
			catch (FormatException)
			{
				return 2;
			}
			if (OutSize < data.Length)
			{
				OutSize = data.Length;
				return 1;
			}
			if (OutBuffer == null || OutBuffer.Length < OutStartIndex + data.Length)
				Array.Resize(ref OutBuffer, OutStartIndex + data.Length);
			Array.Copy(data, 0, OutBuffer, OutStartIndex, data.Length);
			OutSize = data.Length;
			return 0;
		}
	}
}
