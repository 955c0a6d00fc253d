// Written from their callers (the certificate validator's CA-issuer lookup and its certificate trust lists): OIDs as
// DER content bytes, absent from the first commit.
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>Certificate trust list (root list) signer EKU, 1.3.6.1.4.1.311.10.3.9.</summary>
		public static readonly byte[] SB_OID_ROOT_LIST_SIGNER = new byte[] { 0x2b, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x0a, 0x03, 0x09 };
		/// <summary>CTL entry property: key identifier, 1.3.6.1.4.1.311.10.11.20.</summary>
		public static readonly byte[] SB_OID_CERT_KEY_IDENTIFIER_PROP_ID = new byte[] { 0x2b, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x0a, 0x0b, 0x14 };
		/// <summary>CTL entry property: MD5 hash of the subject name, 1.3.6.1.4.1.311.10.11.29.</summary>
		public static readonly byte[] SB_OID_CERT_SUBJECT_NAME_MD5_HASH_PROP_ID = new byte[] { 0x2b, 0x06, 0x01, 0x04, 0x01, 0x82, 0x37, 0x0a, 0x0b, 0x1d };
		/// <summary>Authority information access method caIssuers (RFC 5280 4.2.2.1), 1.3.6.1.5.5.7.48.2.</summary>
		public static readonly byte[] SB_OID_ACCESS_METHOD_CAISSUER = new byte[] { 0x2b, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x02 };
	}
}
