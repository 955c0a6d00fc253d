// Written from its callers (the SSH client unit SBSSHClient): the signed 32-bit wire reader.
namespace SBSSHUtils
{
	public partial class __Global
	{
		/// <summary>The big-endian 32-bit value at Index, as a signed integer (channel numbers).</summary>
		public static int ReadLengthInt32(byte[] P, int Index, int Size)
		{
			return unchecked((int)ReadLength(P, Index, Size));
		}
	}
}
