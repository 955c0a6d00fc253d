// Written from their callers (the archive units): members of the SBUtils unit's absent __Global. 8-bit ("ansi") strings are
// byte arrays here, so the conversions copy.
namespace SBUtils
{
	public partial class __Global
	{
		/// <summary>Clears the string; Wipe (for passwords) has nothing more to do, as .NET strings can not be overwritten.</summary>
		public static void ReleaseString(ref string S, bool Wipe)
		{
			S = "";
		}

		public static byte[] BytesOfAnsiString(byte[] S)
		{
			return S == null ? new byte[0] : (byte[])S.Clone();
		}

		public static byte[] AnsiStringOfBytes(byte[] B)
		{
			return B == null ? new byte[0] : (byte[])B.Clone();
		}
	}
}
