/*
 * Defines the numeric codes and message texts shared by the DNS and DNSSEC code: algorithm and DS
 * digest identifiers, resolver result codes, verifier status codes, error codes, and composite
 * format strings for error messages. Each code family sits in its own numeric block (resolver
 * results from 42752, verifier statuses from 42768, errors from 42800), and each success value is
 * 0, outside every block. The DNSSEC types code imports these constants with a using static
 * directive, and its VerificationResultToDnsVerifyResult returns SB_DNS_VERIFY_* values from here.
 */
using System;

namespace SBDNSSECConsts {
	/// <summary>
	/// Every member is const, so C# copies each value into the calling code when that code is
	/// compiled; after changing a value here, everything that uses it must be rebuilt or it keeps
	/// the old number.
	/// </summary>
	public class __Global {
	
		// DNS algorithm identifiers
		public const int SB_DNS_ALGORITHM_RSAMD5  = 1;
		/// <summary>
		/// These are the DNSSEC algorithm numbers carried in the algorithm field of DNSKEY, RRSIG
		/// and DS records; the gaps (4, 9, 11) are numbers with no constant here, so a record
		/// carrying one matches none of them.
		/// </summary>
		public const int SB_DNS_ALGORITHM_DH      = 2;
		public const int SB_DNS_ALGORITHM_DSASHA1 = 3;
		public const int SB_DNS_ALGORITHM_RSASHA1 = 5;
		public const int SB_DNS_ALGORITHM_DSA_NSEC3_SHA1 = 6;
		public const int SB_DNS_ALGORITHM_RSASHA1_NSEC3_SHA1 = 7;
		public const int SB_DNS_ALGORITHM_RSASHA256 = 8;
		public const int SB_DNS_ALGORITHM_RSASHA512 = 10;
		public const int SB_DNS_ALGORITHM_ECC_GOST = 12;
		public const int SB_DNS_ALGORITHM_ECDSAP256SHA256 = 13;
		public const int SB_DNS_ALGORITHM_ECDSAP384SHA384 = 14;
		public const int SB_DNS_ALGORITHM_ED25519 = 15;
		public const int SB_DNS_ALGORITHM_ED448 = 16;
		/// <summary>
		/// The top numbers 252 to 254 are reserved ones in the DNSSEC algorithm numbering rather
		/// than signature schemes.
		/// </summary>
		public const int SB_DNS_ALGORITHM_INDIRECT = 252;
		public const int SB_DNS_ALGORITHM_PRIVATEDNS = 253;
		public const int SB_DNS_ALGORITHM_PRIVATEOID = 254;

		// DS digests
		public const int SB_DNS_DIGEST_SHA1	= 1;
		/// <summary>
		/// DS record digest type field: 1 selects SHA-1 and 2 selects SHA-256.
		/// </summary>
		public const int SB_DNS_DIGEST_SHA256 = 2;

		// DNS resolver results
		public const int SB_DNS_CODE_BASE = 42752;
		/// <summary>
		/// Success is 0 rather than a value in the 42752 block, so a caller tests for success by
		/// equality with zero, not by a range check.
		/// </summary>
		public const int SB_DNS_RESULT_SUCCESS = 0;
		/// <summary>
		/// FIRST and LAST bound the resolver block inclusively: a value v lies between them when
		/// 42752 &lt;= v &lt;= 42757, which covers six values.
		/// </summary>
		public const int SB_DNS_RESULT_FIRST = 42752;
		public const int SB_DNS_RESULT_LAST = 42757;
		public const int SB_DNS_RESULT_NAME_NOT_FOUND = 42752;
		public const int SB_DNS_RESULT_INFO_NOT_FOUND = 42753;
		public const int SB_DNS_RESULT_SERVER_FAILURE = 42754;
		public const int SB_DNS_RESULT_TIMEOUT = 42755;
		public const int SB_DNS_RESULT_TLS_NOT_SUPPORTED = 42756;
		public const int SB_DNS_RESULT_CANNOT_VALIDATE_TLS_CERTIFICATE = 42757;
		public const int SB_DNS_RESULT_NO_SERVERS = 42758;

		// DNS Verifier status codes
		public const int SB_DNS_VERIFY_SUCCESS = 0;
		/// <summary>
		/// The verifier block runs from 42768 to 42782 inclusive, fifteen consecutive values, one
		/// for each named status from NO_SIGNATURE through BOGUS.
		/// </summary>
		public const int SB_DNS_VERIFY_FIRST = 42768;
		public const int SB_DNS_VERIFY_NO_SIGNATURE = 42768;
		public const int SB_DNS_VERIFY_NO_SIGNED_RECORDS = 42769;
		public const int SB_DNS_VERIFY_INVALID_SIGNER = 42770;
		public const int SB_DNS_VERIFY_SIGNATURE_EXPIRED = 42771;
		public const int SB_DNS_VERIFY_SIGNATURE_NOT_YET_VALID = 42772;
		public const int SB_DNS_VERIFY_UNKNOWN_ALGORITHM = 42773;
		public const int SB_DNS_VERIFY_NO_KEY = 42774;
		/// <summary>
		/// VerificationResultToDnsVerifyResult maps vrIncorrectKey to this value, 42775.
		/// </summary>
		public const int SB_DNS_VERIFY_INVALID_KEY = 42775;
		/// <summary>
		/// VerificationResultToDnsVerifyResult maps vrBad to this value, 42776, and vrGood to
		/// SB_DNS_VERIFY_SUCCESS, 0.
		/// </summary>
		public const int SB_DNS_VERIFY_INVALID_SIGNATURE = 42776;
		/// <summary>
		/// VerificationResultToDnsVerifyResult maps vrError to this value, 42777.
		/// </summary>
		public const int SB_DNS_VERIFY_FAILED = 42777;
		public const int SB_DNS_VERIFY_NOT_CHECKED = 42778;
		public const int SB_DNS_VERIFY_TIMEOUT = 42779;
		public const int SB_DNS_VERIFY_INSECURE = 42780;
		public const int SB_DNS_VERIFY_INDETERMINATE = 42781;
		public const int SB_DNS_VERIFY_BOGUS = 42782;
		/// <summary>
		/// LAST equals BOGUS, both 42782, so a status added after BOGUS also needs LAST moved for
		/// range checks from FIRST to LAST to include it.
		/// </summary>
		public const int SB_DNS_VERIFY_LAST = 42782;

		// DNS errors
		public const int SB_DNS_ERROR_BASE = 42800;
		/// <summary>
		/// Error codes run 42800 to 42817 in one stretch, then continue at 42832; no constant here
		/// uses 42818 to 42831.
		/// </summary>
		public const int SB_DNS_OUT_OF_BUFFER = 42800;
		public const int SB_DNS_INVALID_MESSAGE_SIZE = 42801;
		public const int SB_DNS_INVALID_RESOURCE_TYPE = 42802;
		public const int SB_DNS_INVALID_OPERATION_CODE = 42803;
		public const int SB_DNS_INVALID_RESPONSE_CODE = 42804;
		public const int SB_DNS_UNKNOWN_QUESTION_CLASS = 42805;
		public const int SB_DNS_INVALID_IPv4_DATA_SIZE = 42806;
		public const int SB_DNS_INVALID_IPv6_DATA_SIZE = 42807;
		public const int SB_DNS_INVALID_INDEX = 42808;
		public const int SB_DNS_INVALID_WKS_DATA_SIZE = 42809;
		public const int SB_DNS_INVALID_PUBLIC_KEY_DATA_SIZE = 42810;
		public const int SB_DNS_INVALID_SIGNATURE_DATA_SIZE = 42811;
		public const int SB_DNS_INVALID_DELEGATION_SIGNER_DATA_SIZE = 42812;
		public const int SB_DNS_INVALID_SERVICE_LOCATION_FORMAT = 42813;
		public const int SB_DNS_SIGNATURE_NOT_FOUND = 42814;
		public const int SB_DNS_NO_RESOURCE_DATA = 42815;
		public const int SB_DNS_INVALID_IPv4_ADDRESS = 42816;
		public const int SB_DNS_INVALID_IPv6_ADDRESS = 42817;
		public const int SB_DNS_ERROR_UNASSIGNED_HANDLER = 42832;
		/// <summary>
		/// This error code (42833) differs from the resolver result SB_DNS_RESULT_TIMEOUT (42755)
		/// and the verifier status SB_DNS_VERIFY_TIMEOUT (42779), so a comparison must use the
		/// constant from the family the value came from.
		/// </summary>
		public const int SB_DNS_ERROR_TIMEOUT = 42833;
		public const int SB_DNS_ERROR_SECURITY_FAILURE = 42834;
		public const int SB_DNS_ERROR_ACTIVE_CLIENT = 42835;
		public const int SB_DNS_ERROR_NO_CERTIFICATE_VALIDATOR = 42836;
		/// <summary>
		/// Likewise distinct from SB_DNS_RESULT_TLS_NOT_SUPPORTED (42756); the message tied to this
		/// code is SDNSErrorSecureResolvingFailed, not SDNSErrorTLSNotSupported.
		/// </summary>
		public const int SB_DNS_ERROR_TLS_NOT_SUPPORTED = 42837;
		public const int SB_DNS_ERROR_CANNOT_VALIDATE_TLS_CERTIFICATE = 42838;

		// SB_DNS_OUT_OF_BUFFER
		public const string SDNSErrorOutOfBuffer = "Out of buffer. Offset: {0}. Buffer size: {1}";
		// SB_DNS_INVALID_MESSAGE_SIZE
		public const string SDNSErrorInvalidMessageSize = "Invalid DNS message size: {0} (expected at least 12 bytes)";
		// SB_DNS_UNKNOWN_QUESTION_CLASS
		public const string SDNSErrorUnknownQuestionClass = "Unknown question class: {0} (0x{0:x4})";
		// SB_DNS_INVALID_IPv4_DATA_SIZE
		public const string SDNSErrorInvalidIPv4DataSize = "Invalid IPv4 (A) record data size: {0} (expected 4 bytes)";
		// SB_DNS_INVALID_IPv6_DATA_SIZE
		public const string SDNSErrorInvalidIPv6DataSize = "Invalid IPv6 (AAAA) record data size: {0} (expected 16 bytes)";
		// SB_DNS_INVALID_INDEX
		public const string SDNSErrorInvalidIndex= "Invalid index value: {0}";
		// SB_DNS_INVALID_WKS_DATA_SIZE
		public const string SDNSErrorInvalidWKSDataSize = "Invalid Well-Known-Service (WKS) record data size: {0} (expected at least 5 bytes)";
		// SB_DNS_INVALID_PUBLIC_KEY_DATA_SIZE
		public const string SDNSErrorInvalidPublicKeyDataSize = "Invalid Public Key (DNSKEY) record data size: {0} (expected at least 4 bytes)";
		// SB_DNS_INVALID_SIGNATURE_DATA_SIZE
		public const string SDNSErrorInvalidSignatureDataSize = "Invalid Signature (RRSIG) record data size: {0} (expected at least 19 bytes)";
		// SB_DNS_INVALID_DELEGATION_SIGNER_DATA_SIZE
		public const string SDNSErrorInvalidDelegationSignerDataSize = "Invalid Delegation Signer (DS) record data size: {0} (expected at least 4 bytes)";
		// SB_DNS_INVALID_SERVICE_LOCATION_FORMAT
		public const string SDNSErrorInvalidServiceLocationFormat = "Invalid Service Location name format: {0} (expected _SERVICE._PROTOCOL.DOMAIN.NAME)";
		// SB_DNS_INVALID_IPv4_ADDRESS
		public const string SDNSErrorInvalidIPv4Address = "Invalid IPv4 address: {0}";
		// SB_DNS_INVALID_IPv6_ADDRESS
		public const string SDNSErrorInvalidIPv6Address = "Invalid IPv6 address or unsupported format: {0}";
		/// <summary>
		/// The {0} item is a composite format placeholder, so this text needs one argument when
		/// formatted; in the unknown-question-class text above, the same argument is printed twice,
		/// for example 255 gives "255 (0x00ff)" through the x4 specifier.
		/// </summary>
		public const string SDNSErrorInvalidVerificationCode = "Invalid verification code: {0}";
		// SB_DNS_ERROR_SECURITY_FAILURE
		public const string SDNSErrorSecurityFailure = "Host name was resolved with unacceptable security status: {0}";
		/// <summary>
		/// Takes one argument at {0}, like the security failure text above it.
		/// </summary>
		public const string SDNSErrorInvalidSecurityStatus = "Invalid security status: {0}";
		// SB_DNS_RESULT_TLS_NOT_SUPPORTED
		public const string SDNSErrorTLSNotSupported = "Cannot establish a secure session with a DNS server at {0}:{1} because of error \"{2}\" (code {3})";
		// SB_DNS_RESULT_CANNOT_VALIDATE_TLS_CERTIFICATE
		public const string SDNSErrorCannotValidateTLSCertificate = "Cannot validate a TLS certificate for a DNS server at {0}:{1}";
		/// <summary>
		/// These three texts have no placeholders, so they can be used as they are without
		/// formatting arguments.
		/// </summary>
		public const string SDNSErrorInvalidResourceType = "Invalid resource type";
		public const string SDNSErrorInvalidOperationCode = "Invalid operation code";
		public const string SDNSErrorInvalidResponseCode = "Invalid response code";
		public const string SDNSErrorSocketError = "Socket error %d";
		public const string SDNSErrorSocketTimeout = "Socket timed out";
		// SB_DNS_SIGNATURE_NOT_FOUND
		public const string SDNSErrorSignatureNotFound = "The signature not found in the message";
		// SB_DNS_NO_RESOURCE_DATA
		public const string SDNSErrorNoResourceData = "No resource data to store into the stream";
		// SB_DNS_RESULT_NO_SERVERS
		public const string SDNSErrorNoServers = "DNS server(s) not specified";
		// SB_DNS_VERIFY_FAILED
		public const string SDNSErrorVerifyFailure = "Internal error while verifying signatures";
		// SB_DNS_ERROR_UNASSIGNED_HANDLER
		public const string SDNSErrorUnassignedHandler = "DNS key validation handler is not assigned. "
			+ "Please handle the OnDNSKeyValidate event and implement proper key validation code there.";
		// SB_DNS_ERROR_TIMEOUT
		public const string SDNSErrorTimeout = "Timeout occured while resolving a host name";
		// SB_DNS_ERROR_ACTIVE_CLIENT
		public const string SDNSErrorActiveClient = "Cannot change a property value on an active DNS client";
		// SB_DNS_ERROR_NO_CERTIFICATE_VALIDATOR
		public const string SDNSErrorNoCertValidator = "Cannot establish a TLS session without an X.509 certificate validator";
		// SB_DNS_ERROR_TLS_NOT_SUPPORTED
		public const string SDNSErrorSecureResolvingFailed = "Cannot resolve a domain name using DNS-over-TLS protocol";
	}

	/// <summary>
	/// Unit adds no members; because it derives from __Global, every constant can also be reached
	/// through the name Unit.
	/// </summary>
	public class Unit : __Global {}
}
