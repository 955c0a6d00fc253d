// Written from its caller (the SSH client's algorithm name-lists): the comma that joins list entries.
namespace SBConstants
{
	public partial class __Global
	{
		public static readonly byte[] CommaByteArray = new byte[] { 0x2C }; // ","
	}
}
