// Written from their callers (SBCMS' signature, timestamp and attribute classes): the standard CMS/CAdES attribute
// OIDs (RFC 2985, RFC 5126, RFC 5035, ETSI TS 101 733 / EN 319 122-1) as DER content bytes. They are absent from the first commit (messageDigest, signingTime, countersignature and the
// timestamp token attribute are in SBMessages/__Global.Messages.cs).
namespace SBConstants
{
	public partial class __Global
	{
		/// <summary>TSTInfo content type (RFC 3161), 1.2.840.113549.1.9.16.1.4.</summary>
		public static readonly byte[] SB_OID_TSTINFO = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x01, 0x04 };
		/// <summary>CAdES archive timestamp (v1), 1.2.840.113549.1.9.16.2.27.</summary>
		public static readonly byte[] SB_OID_ARCHIVETIMESTAMP = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x1b };
		/// <summary>CAdES archive timestamp v2, 1.2.840.113549.1.9.16.2.48.</summary>
		public static readonly byte[] SB_OID_ARCHIVETIMESTAMP2 = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x30 };
		/// <summary>CAdES archive timestamp v3 (ETSI), 0.4.0.1733.2.4.</summary>
		public static readonly byte[] SB_OID_ARCHIVETIMESTAMP3 = new byte[] { 0x04, 0x00, 0x8d, 0x45, 0x02, 0x04 };
		/// <summary>ATS hash index (ETSI), 0.4.0.1733.2.5.</summary>
		public static readonly byte[] SB_OID_ATSHASHINDEX = new byte[] { 0x04, 0x00, 0x8d, 0x45, 0x02, 0x05 };
		/// <summary>ATS hash index v2 (ETSI EN 319 122-1), 0.4.0.19122.1.4.</summary>
		public static readonly byte[] SB_OID_ATSHASHINDEXV2 = new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x04 };
		/// <summary>ATS hash index v3 (ETSI EN 319 122-1), 0.4.0.19122.1.5.</summary>
		public static readonly byte[] SB_OID_ATSHASHINDEXV3 = new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x05 };
		/// <summary>certCRLTimestamp, 1.2.840.113549.1.9.16.2.26.</summary>
		public static readonly byte[] SB_OID_CERTCRLTIMESTAMP = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x1a };
		/// <summary>escTimeStamp, 1.2.840.113549.1.9.16.2.25.</summary>
		public static readonly byte[] SB_OID_ESCTIMESTAMP = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x19 };
		/// <summary>complete certificate references, 1.2.840.113549.1.9.16.2.21.</summary>
		public static readonly byte[] SB_OID_CERTIFICATE_REFS = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x15 };
		/// <summary>complete revocation references, 1.2.840.113549.1.9.16.2.22.</summary>
		public static readonly byte[] SB_OID_REVOCATION_REFS = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x16 };
		/// <summary>certificate values, 1.2.840.113549.1.9.16.2.23.</summary>
		public static readonly byte[] SB_OID_CERTIFICATE_VALUES = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x17 };
		/// <summary>revocation values, 1.2.840.113549.1.9.16.2.24.</summary>
		public static readonly byte[] SB_OID_REVOCATION_VALUES = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x18 };
		/// <summary>commitment type indication, 1.2.840.113549.1.9.16.2.16.</summary>
		public static readonly byte[] SB_OID_COMMITMENT_TYPE = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x10 };
		/// <summary>content hints, 1.2.840.113549.1.9.16.2.4.</summary>
		public static readonly byte[] SB_OID_CONTENT_HINTS = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x04 };
		/// <summary>content identifier, 1.2.840.113549.1.9.16.2.7.</summary>
		public static readonly byte[] SB_OID_CONTENT_IDENTIFIER = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x07 };
		/// <summary>content reference, 1.2.840.113549.1.9.16.2.10.</summary>
		public static readonly byte[] SB_OID_CONTENT_REFERENCE = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x0a };
		/// <summary>content timestamp, 1.2.840.113549.1.9.16.2.20.</summary>
		public static readonly byte[] SB_OID_CONTENT_TIMESTAMP = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x14 };
		/// <summary>md4WithRSAEncryption, 1.2.840.113549.1.1.3.</summary>
		public static readonly byte[] SB_OID_MD4_RSAENCRYPTION = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x01, 0x03 };
		/// <summary>MIME type (ETSI), 0.4.0.1733.2.1.</summary>
		public static readonly byte[] SB_OID_MIME_TYPE = new byte[] { 0x04, 0x00, 0x8d, 0x45, 0x02, 0x01 };
		/// <summary>signature policy identifier, 1.2.840.113549.1.9.16.2.15.</summary>
		public static readonly byte[] SB_OID_SIGNATURE_POLICY = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x0f };
		/// <summary>signature policy store (ETSI EN 319 122-1), 0.4.0.19122.1.3.</summary>
		public static readonly byte[] SB_OID_SIGNATURE_POLICY_STORE = new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x03 };
		/// <summary>signer attributes, 1.2.840.113549.1.9.16.2.18.</summary>
		public static readonly byte[] SB_OID_SIGNER_ATTRIBUTES = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x12 };
		/// <summary>signer attributes v2 (ETSI EN 319 122-1), 0.4.0.19122.1.1.</summary>
		public static readonly byte[] SB_OID_SIGNER_ATTRIBUTESV2 = new byte[] { 0x04, 0x00, 0x81, 0x95, 0x32, 0x01, 0x01 };
		/// <summary>signer location, 1.2.840.113549.1.9.16.2.17.</summary>
		public static readonly byte[] SB_OID_SIGNER_LOCATION = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x11 };
		/// <summary>ESS signing certificate, 1.2.840.113549.1.9.16.2.12.</summary>
		public static readonly byte[] SB_OID_SIGNING_CERTIFICATE = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x0c };
		/// <summary>ESS signing certificate v2, 1.2.840.113549.1.9.16.2.47.</summary>
		public static readonly byte[] SB_OID_SIGNING_CERTIFICATEV2 = new byte[] { 0x2a, 0x86, 0x48, 0x86, 0xf7, 0x0d, 0x01, 0x09, 0x10, 0x02, 0x2f };
	}
}
