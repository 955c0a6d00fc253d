// Written from their callers: the string helpers the FTP server unit (SBFTPSServer) calls.
using System.Text;

namespace SBStrUtils
{
	public partial class __Global
	{
		public static int SBLength(string S)
		{
			return S == null ? 0 : S.Length;
		}

		/// <summary>The string in the platform's default (ANSI) code page.</summary>
		public static byte[] StrToDefEncoding(string S)
		{
			return Encoding.Default.GetBytes(S ?? "");
		}

		public static string DefEncodingToStr(byte[] S)
		{
			return S == null ? "" : Encoding.Default.GetString(S);
		}
	}
}
