// Written from SBAuthenticode's callers: Base64 of a byte array as ASCII bytes (64-character lines with CR LF when WrapLines).
namespace SBEncoding
{
	public partial class __Global
	{
		public static byte[] Base64EncodeBinary(byte[] Buffer, bool WrapLines)
		{
			return System.Text.Encoding.ASCII.GetBytes(Base64EncodeArray(Buffer, WrapLines));
		}
	}
}
