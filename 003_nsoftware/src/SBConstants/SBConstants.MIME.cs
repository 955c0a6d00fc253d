// Written from their callers (the SBMIME unit's header field and address list assemblers): SBConstants members absent from the
// first commit.
namespace SBConstants
{
	public partial class __Global
	{
		public static readonly byte[] CRLFSPACEByteArray = new byte[] { 0x0d, 0x0a, 0x20 }; // CR LF SP (folding)
		public static readonly byte[] CRLFTABByteArray = new byte[] { 0x0d, 0x0a, 0x09 }; // CR LF TAB (folding)
		public static readonly byte[] SpaceByteArray = new byte[] { 0x20 };
		public static readonly byte[] EqualCharByteArray = new byte[] { 0x3d }; // '='
		/// <summary>String comparison by the Pascal boolean "ignore case": [0] case-sensitive, [1] ignoring case.</summary>
		public static readonly System.StringComparison[] BoolStringCompareOption = new System.StringComparison[] { System.StringComparison.Ordinal, System.StringComparison.OrdinalIgnoreCase };
	}
}
