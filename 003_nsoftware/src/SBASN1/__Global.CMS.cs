// Written from their callers (SBPKCS7Utils' timestamped-data metadata, issue 21): string tag constants of SBASN1 absent from the
// first commit.
namespace SBASN1
{
	public partial class __Global
	{
		public const byte SB_ASN1_UTF8STRING = 0x0C;
		public const byte SB_ASN1_IA5STRING = 0x16;
	}
}
