using System.Text;

// Written from their caller (Core.MultipartMessage, the Utils component's engine): members of the SBStrUtils unit's absent
// __Global, additive to the other written parts. Wide strings are UTF-16LE bytes; EncodeString writes the text in a named
// charset through the charset converter's encodings.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static byte[] StrToWideStr(string Str)
		{
			return Encoding.Unicode.GetBytes(Str ?? "");
		}

		public static string WideStrToStr(byte[] Str)
		{
			return Str == null ? "" : Encoding.Unicode.GetString(Str);
		}

		public static byte[] EncodeString(string Str, string Charset)
		{
			return SBChSConv.TPlConverter.GetCharsetEncoding(Charset).GetBytes(Str ?? "");
		}
	}
}
