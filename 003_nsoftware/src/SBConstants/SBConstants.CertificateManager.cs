namespace SBConstants
{
	// Written from their callers (CertificateManager's entry and CryptoHelpers): two OIDs, in the form of the table's others.
	public partial class __Global
	{
		public static readonly byte[] SB_OID_ACCESS_METHOD_OCSP = new byte[] { 0x2b, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01 }; // 1.3.6.1.5.5.7.48.1
		public static readonly byte[] SB_CERT_OID_NAME = new byte[] { 0x55, 0x04, 0x29 }; // 2.5.4.41
	}
}
