// Written from their callers (SBXMLUtils): members of the SBEncoding unit's absent __Global, with the callers' two-pass
// convention: when OutSize is smaller than the encoded length, OutSize gets that length and the call returns false.
namespace SBEncoding
{
	public partial class __Global
	{
		public static bool Base64Encode(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, bool WrapLines)
		{
			string s = System.Convert.ToBase64String(InBuffer ?? new byte[0], WrapLines ? System.Base64FormattingOptions.InsertLineBreaks : System.Base64FormattingOptions.None);
			if (OutSize < s.Length || OutBuffer == null || OutBuffer.Length < s.Length)
			{
				OutSize = s.Length;
				return false;
			}
			for (int i = 0; i < s.Length; i++)
				OutBuffer[i] = (byte)s[i];
			OutSize = s.Length;
			return true;
		}
	}
}
