// Written from its callers (TElHTTPSClient's Basic credentials and web forms): members of the SBEncoding unit's
// absent __Global, additive to the other written parts.
using System.Text;

namespace SBEncoding
{
	public partial class __Global
	{
		/// <summary>Base64 of the string's UTF-8 bytes.</summary>
		public static string Base64EncodeString(string Value, bool WrapLines)
		{
			return Base64EncodeArray(Encoding.UTF8.GetBytes(Value ?? ""), WrapLines);
		}

		/// <summary>Form (application/x-www-form-urlencoded) encoding of the string's bytes in Charset (UTF-8 when empty):
		/// RFC 3986 unreserved characters kept, space as '+', every other byte as %XX.</summary>
		public static string URLEncode(string Value, string Charset)
		{
			Encoding Enc = string.IsNullOrEmpty(Charset) ? Encoding.UTF8 : Encoding.GetEncoding(Charset);
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Enc.GetBytes(Value ?? ""))
			{
				if ((b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.' || b == '~')
					sb.Append((char)b);
				else if (b == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
