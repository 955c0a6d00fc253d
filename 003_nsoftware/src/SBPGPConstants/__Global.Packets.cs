namespace SBPGPConstants
{
	// Absent from the first commit's constant unit, written from TElPGPOnePassSignatureEntity's use: the one-pass
	// signature packet tag (RFC 4880 4.3) and the version-6 number (RFC 9580).
	public partial class __Global
	{
		public const byte PGP_PT_ONE_PASS_SIGNATURE = 4;
		public const byte PGP_ALGORITHM_VERSION_6 = 6;
	}
}
