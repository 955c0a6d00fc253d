using System.Text;

// Written from its caller (Core.MultipartMessage, the Utils component's engine): members of the SBEncoding unit's absent
// __Global, additive to the other written parts. Base64url is RFC 4648 section 5 (no padding); URLEncode keeps the RFC 3986
// unreserved characters and writes every other UTF-8 byte as %XX.
namespace SBEncoding
{
	public partial class __Global
	{
		public static string Base64ToBase64Url(string Value)
		{
			return (Value ?? "").TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		public static string Base64UrlToBase64(string Value)
		{
			string s = (Value ?? "").Replace('-', '+').Replace('_', '/');
			return s.Length % 4 == 0 ? s : s + new string('=', 4 - s.Length % 4);
		}

		/// <summary>Characters B64Encode and B64FinalizeEncoding together write for Size more bytes, line breaks included.</summary>
		public static int B64EstimateEncodedSize(TSBBase64Context Ctx, int Size)
		{
			return EncodedLength(Ctx, (Ctx.PendingCount + Size + 2) / 3 * 4);
		}

		public static string URLEncode(string Value)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(Value ?? ""))
			{
				if ((b >= 'A' && b <= 'Z') || (b >= 'a' && b <= 'z') || (b >= '0' && b <= '9') || b == '-' || b == '_' || b == '.' || b == '~')
					sb.Append((char)b);
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
