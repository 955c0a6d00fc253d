// Written from its caller (Core.HttpRequestClient, the HTTPClient engine: the response text in the charset the response
// names): a member of the SBStrUtils unit's absent __Global, additive to the other written parts.
namespace SBStrUtils
{
	public partial class __Global
	{
		public static string DecodeString(byte[] Bytes, string Charset)
		{
			return Bytes == null ? "" : SBChSConv.TPlConverter.GetCharsetEncoding(Charset).GetString(Bytes);
		}
	}
}
