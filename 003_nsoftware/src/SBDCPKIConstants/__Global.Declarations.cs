// Minimal declaration: the distributed-crypto OID SBXMLUtils names. It is one of the maker's private OIDs,
// which are absent (empty, as in SBConstants.Tables.cs).
namespace SBDCPKIConstants
{
	public class __Global
	{
		public static readonly byte[] SB_OID_DC_SIGNING_CERTIFICATE = new byte[0];
		// SBCMS' remote-signing completion (TElCMSSignature.CompleteAsyncSign), also a private OID.
		public static readonly byte[] SB_OID_DC_CERTIFICATE = new byte[0];
		// The remote-signing parameter OIDs SBDCDef's parameter classes save and read (cf): private OIDs as well, not known,
		// so they are empty and a parameter set cannot tell its entries apart (the server reads only default parameters).
		public static readonly byte[] SB_OID_DC_P7_CONTENT_TYPE = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_CUSTOMOP_PFX = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_FORCE_SIGNINGCERT_V2 = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INCLUDE_CERTIFICATES = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INCLUDE_CHAIN = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INCLUDE_CRLS = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INSERT_CONTENT_TYPE = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_INSERT_SIGNING_TIME = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_SGNDATA_VERSION = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_SIGNED_ATTRIBUTES = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_SIGNING_TIME = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_TIMESTAMP = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_TIMESTAMP_SERVICE_ID = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_UNSIGNED_ATTRIBUTES = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_USE_PSS = new byte[0];
		public static readonly byte[] SB_OID_DC_P7_USE_UNDEF_SIZE = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_DSA_SIGNATURE_RAW_FORMAT = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_EXTERNAL_HASH_CALCULATION = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_FIXED_PSS_PARAMS = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_PSS_MGF_ALGORITHM = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_PSS_SALT_SIZE = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_PSS_TRAILER_FIELD = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_SIGNATURE_ALGORITHM = new byte[0];
		public static readonly byte[] SB_OID_DC_X509_USE_PSS = new byte[0];
	}
}
