// Written from its callers (SBX509: PEM key search, PKCS#7/PKCS#15 content types, certificate name parts; SBPKCS10's extension request): SBConstants members
// absent from the first commit. Byte strings as the callers use them; the OIDs are the standard ones.
namespace SBConstants
{
	public partial class __Global
	{
		public static readonly byte[] CRLFByteArray = new byte[] { 0x0d, 0x0a }; // CR LF
		public static readonly byte[] LFEndLineByteArray = new byte[] { 0x0a, 0x2d, 0x2d, 0x2d, 0x2d, 0x2d, 0x45, 0x4e, 0x44 }; // LF "-----END"
		public static readonly byte[] CREndLineByteArray = new byte[] { 0x0d, 0x2d, 0x2d, 0x2d, 0x2d, 0x2d, 0x45, 0x4e, 0x44 }; // CR "-----END"
		public static readonly byte[] BeginLineByteArray = new byte[] { 0x2d, 0x2d, 0x2d, 0x2d, 0x2d, 0x42, 0x45, 0x47, 0x49, 0x4e }; // "-----BEGIN"
		public static readonly byte[] SB_OID_DATA = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x07, 0x01 }; // 1.2.840.113549.1.7.1
		public static readonly byte[] SB_OID_PWRI_KEK = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x03, 0x09 }; // 1.2.840.113549.1.9.16.3.9
		public static readonly byte[] SB_OID_PKCS15 = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x0f, 0x03, 0x01 }; // 1.2.840.113549.1.15.3.1
		public static readonly byte[] SB_OID_CERT_EXTENSIONS = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x0e }; // 1.2.840.113549.1.9.14 (PKCS #9 extensionRequest)
		public static readonly byte[] SB_OID_CERT_EXTENSIONS_MS = new byte[] { 0x2b, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x02, 0x01, 0x0e }; // 1.3.6.1.4.1.311.2.1.14
		public static readonly byte[] SB_CERT_OID_COUNTRY = new byte[] { 0x55, 0x04, 0x06 }; // 2.5.4.6
		public static readonly byte[] SB_CERT_OID_LOCALITY = new byte[] { 0x55, 0x04, 0x07 }; // 2.5.4.7
		public static readonly byte[] SB_CERT_OID_STATE_OR_PROVINCE = new byte[] { 0x55, 0x04, 0x08 }; // 2.5.4.8
		public static readonly byte[] SB_CERT_OID_ORGANIZATION = new byte[] { 0x55, 0x04, 0x0a }; // 2.5.4.10
		public static readonly byte[] SB_CERT_OID_ORGANIZATION_UNIT = new byte[] { 0x55, 0x04, 0x0b }; // 2.5.4.11
	}
}
