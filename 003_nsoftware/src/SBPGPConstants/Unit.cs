/*
 * Defines the numeric and byte-string constants that the PGP code shares: identifiers for
 * public-key, symmetric, AEAD, compression and hash algorithms, plus curve, packet, subpacket and
 * signature-type codes, trust and revocation levels, text encodings, write flags and armor text.
 * All of it lives in the partial class __Global as const or static readonly members, and Unit
 * derives from it so the same members can be reached through either name. Groups are told apart
 * only by name prefix, and numbers repeat across groups, so a value has meaning only together with
 * the family it is read as. Two pairs of parallel arrays map symmetric and AEAD identifiers to
 * display names by shared index.
 */
using SBConstants;
namespace SBPGPConstants
{
	public partial class __Global
	{
		/// <summary>
		/// Re-exposes the members of TSBPGPProtectionType as constants of this class, so code that
		/// reaches __Global or Unit can use them unqualified; each value is the enum member itself,
		/// not a separate number.
		/// </summary>
		public const TSBPGPProtectionType ptNone = TSBPGPProtectionType.ptNone;
		public const TSBPGPProtectionType ptLow = TSBPGPProtectionType.ptLow;
		public const TSBPGPProtectionType ptNormal = TSBPGPProtectionType.ptNormal;
		public const TSBPGPProtectionType ptHigh = TSBPGPProtectionType.ptHigh;
		/// <summary>
		/// -1 marks an unknown algorithm and cannot collide with any real identifier here, all of
		/// which are zero or positive. The values overlap with the symmetric, hash and curve
		/// numbers below; for example 1 is both PK_RSA and SK_IDEA.
		/// </summary>
		public const short SB_PGP_ALGORITHM_UNKNOWN = -1;
		public const short SB_PGP_ALGORITHM_PK_RSA = 1;
		public const short SB_PGP_ALGORITHM_PK_RSA_ENCRYPT = 2;
		public const short SB_PGP_ALGORITHM_PK_RSA_SIGN = 3;
		public const short SB_PGP_ALGORITHM_PK_ELGAMAL_ENCRYPT = 16;
		public const short SB_PGP_ALGORITHM_PK_DSA = 17;
		public const short SB_PGP_ALGORITHM_PK_ECDH = 18;
		public const short SB_PGP_ALGORITHM_PK_ECDSA = 19;
		public const short SB_PGP_ALGORITHM_PK_ELGAMAL = 20;
		public const short SB_PGP_ALGORITHM_PK_EDDSA = 22;
		public const short SB_PGP_ALGORITHM_PK_X25519 = 25;
		public const short SB_PGP_ALGORITHM_PK_X448 = 26;
		public const short SB_PGP_ALGORITHM_PK_ED25519 = 27;
		public const short SB_PGP_ALGORITHM_PK_ED448 = 28;
		/// <summary>
		/// 100 also appears as SIGSUBPKT_X509 and ENCODING_UNKNOWN, since each group is its own
		/// number space.
		/// </summary>
		public const short SB_PGP_ALGORITHM_X509 = 100;
		/// <summary>
		/// Symmetric identifiers skip 5 and 6, so an identifier cannot be used directly as an index
		/// into SKAlgorithms.
		/// </summary>
		public const short SB_PGP_ALGORITHM_SK_PLAINTEXT = 0;
		public const short SB_PGP_ALGORITHM_SK_IDEA = 1;
		public const short SB_PGP_ALGORITHM_SK_3DES = 2;
		public const short SB_PGP_ALGORITHM_SK_CAST5 = 3;
		public const short SB_PGP_ALGORITHM_SK_BLOWFISH = 4;
		public const short SB_PGP_ALGORITHM_SK_AES128 = 7;
		public const short SB_PGP_ALGORITHM_SK_AES192 = 8;
		public const short SB_PGP_ALGORITHM_SK_AES256 = 9;
		public const short SB_PGP_ALGORITHM_SK_TWOFISH256 = 10;
		public const short SB_PGP_ALGORITHM_SK_CAMELLIA128 = 11;
		public const short SB_PGP_ALGORITHM_SK_CAMELLIA192 = 12;
		public const short SB_PGP_ALGORITHM_SK_CAMELLIA256 = 13;
		/// <summary>
		/// AEAD identifiers run from 0 to 3 without gaps, and 0 means no AEAD mode.
		/// </summary>
		public const short SB_PGP_ALGORITHM_AEAD_NONE = 0;
		public const short SB_PGP_ALGORITHM_AEAD_EAX = 1;
		public const short SB_PGP_ALGORITHM_AEAD_OCB = 2;
		public const short SB_PGP_ALGORITHM_AEAD_GCM = 3;
		public const short SB_PGP_ALGORITHM_CM_UNCOMPRESSED = 0;
		public const short SB_PGP_ALGORITHM_CM_ZIP = 1;
		public const short SB_PGP_ALGORITHM_CM_ZLIB = 2;
		public const short SB_PGP_ALGORITHM_CM_BZIP2 = 3;
		/// <summary>
		/// 0 selects an automatic choice rather than a concrete digest; the identifiers jump from 3
		/// to 8.
		/// </summary>
		public const short SB_PGP_ALGORITHM_MD_AUTO = 0;
		public const short SB_PGP_ALGORITHM_MD_MD5 = 1;
		public const short SB_PGP_ALGORITHM_MD_SHA1 = 2;
		public const short SB_PGP_ALGORITHM_MD_RIPEMD160 = 3;
		public const short SB_PGP_ALGORITHM_MD_SHA256 = 8;
		public const short SB_PGP_ALGORITHM_MD_SHA384 = 9;
		public const short SB_PGP_ALGORITHM_MD_SHA512 = 10;
		public const short SB_PGP_ALGORITHM_MD_SHA224 = 11;
		public const short SB_PGP_ALGORITHM_MD_SHA3_256 = 12;
		public const short SB_PGP_ALGORITHM_MD_SHA3_384 = 13;
		public const short SB_PGP_ALGORITHM_MD_SHA3_512 = 14;
		public const short SB_PGP_MAXPUBNUMS = 6;
		public const short SB_PGP_MAXSIGNUMS = 2;
		/// <summary>
		/// 0 stands for an unknown curve. BRAINPOOLP384R1 takes 11, after X448, rather than sitting
		/// next to the other Brainpool curves, so codes are not grouped by curve family.
		/// </summary>
		public const short SB_PGP_CURVE_UNKNOWN = 0;
		public const short SB_PGP_CURVE_P256 = 1;
		public const short SB_PGP_CURVE_P384 = 2;
		public const short SB_PGP_CURVE_P521 = 3;
		public const short SB_PGP_CURVE_ED25519 = 4;
		public const short SB_PGP_CURVE_CURVE25519 = 5;
		public const short SB_PGP_CURVE_BRAINPOOLP256R1 = 6;
		public const short SB_PGP_CURVE_BRAINPOOLP512R1 = 7;
		public const short SB_PGP_CURVE_ED448 = 8;
		public const short SB_PGP_CURVE_X25519 = 9;
		public const short SB_PGP_CURVE_X448 = 10;
		public const short SB_PGP_CURVE_BRAINPOOLP384R1 = 11;
		/// <summary>
		/// Packet tags 15 and 16 are not defined here, so the tag values are not contiguous.
		/// </summary>
		public const short SB_PGP_PKT_RESERVED = 0;
		public const short SB_PGP_PKT_PUBKEYESK = 1;
		public const short SB_PGP_PKT_SIGNATURE = 2;
		public const short SB_PGP_PKT_SYMKEYESK = 3;
		public const short SB_PGP_PKT_ONEPASSSIG = 4;
		public const short SB_PGP_PKT_SECKEY = 5;
		public const short SB_PGP_PKT_PUBKEY = 6;
		public const short SB_PGP_PKT_SECSUBKEY = 7;
		public const short SB_PGP_PKT_COMPRESSED = 8;
		public const short SB_PGP_PKT_SYMENC = 9;
		public const short SB_PGP_PKT_MARKER = 10;
		public const short SB_PGP_PKT_LITERAL = 11;
		public const short SB_PGP_PKT_TRUST = 12;
		public const short SB_PGP_PKT_USERID = 13;
		public const short SB_PGP_PKT_PUBSUBKEY = 14;
		public const short SB_PGP_PKT_USERATTR = 17;
		public const short SB_PGP_PKT_SYMENCPRO = 18;
		public const short SB_PGP_PKT_MDC = 19;
		public const short SB_PGP_PKT_AEADENC = 20;
		public const short SB_PGP_PKT_PADDING = 21;
		public const short SB_PGP_SIGSUBPKT_CREATIONTIME = 2;
		public const short SB_PGP_SIGSUBPKT_EXPIRATIONTIME = 3;
		public const short SB_PGP_SIGSUBPKT_EXPORTABLE = 4;
		public const short SB_PGP_SIGSUBPKT_TRUST = 5;
		public const short SB_PGP_SIGSUBPKT_REGEXP = 6;
		public const short SB_PGP_SIGSUBPKT_REVOCABLE = 7;
		public const short SB_PGP_SIGSUBPKT_KEYEXPIRATIONTIME = 9;
		public const short SB_PGP_SIGSUBPKT_PLACEHOLDER = 10;
		public const short SB_PGP_SIGSUBPKT_PREFERREDSYMALG = 11;
		public const short SB_PGP_SIGSUBPKT_REVOCATIONKEY = 12;
		public const short SB_PGP_SIGSUBPKT_ISSUERKEYID = 16;
		public const short SB_PGP_SIGSUBPKT_NOTATIONDATA = 20;
		public const short SB_PGP_SIGSUBPKT_PREFERREDHASHALG = 21;
		public const short SB_PGP_SIGSUBPKT_PREFERREDCOMPRALG = 22;
		public const short SB_PGP_SIGSUBPKT_KEYSERVERPREF = 23;
		public const short SB_PGP_SIGSUBPKT_PREFERREDKEYSERVER = 24;
		public const short SB_PGP_SIGSUBPKT_PRIMARYUSERID = 25;
		public const short SB_PGP_SIGSUBPKT_POLICYURL = 26;
		public const short SB_PGP_SIGSUBPKT_KEYFLAGS = 27;
		public const short SB_PGP_SIGSUBPKT_SIGNERSUSERID = 28;
		public const short SB_PGP_SIGSUBPKT_REASONFORREVOCATION = 29;
		public const short SB_PGP_SIGSUBPKT_FEATURES = 30;
		public const short SB_PGP_SIGSUBPKT_TARGET = 31;
		public const short SB_PGP_SIGSUBPKT_EMBEDDED_SIG = 32;
		public const short SB_PGP_SIGSUBPKT_ISSUER_FPR = 33;
		public const short SB_PGP_SIGSUBPKT_INTRECIPIENT_FPR = 35;
		public const short SB_PGP_SIGSUBPKT_AEAD_CIPHERSUITES = 39;
		public const short SB_PGP_SIGSUBPKT_X509 = 100;
		/// <summary>
		/// Every signature type code fits in one byte, and 255, the largest, marks an unspecified
		/// type.
		/// </summary>
		public const short SB_PGP_SIGTYPE_DOCUMENT = 0;
		public const short SB_PGP_SIGTYPE_TEXTDOCUMENT = 1;
		public const short SB_PGP_SIGTYPE_STANDALONE = 2;
		public const short SB_PGP_SIGTYPE_UID_GENERIC = 16;
		public const short SB_PGP_SIGTYPE_UID_PERSONA = 17;
		public const short SB_PGP_SIGTYPE_UID_CASUAL = 18;
		public const short SB_PGP_SIGTYPE_UID_POSITIVE = 19;
		public const short SB_PGP_SIGTYPE_SUBKEYBINDING = 24;
		public const short SB_PGP_SIGTYPE_PKEYBINDING = 25;
		public const short SB_PGP_SIGTYPE_DIRECTKEY = 31;
		public const short SB_PGP_SIGTYPE_KEYREVOCATION = 32;
		public const short SB_PGP_SIGTYPE_SUBKEYREVOCATION = 40;
		public const short SB_PGP_SIGTYPE_CERTREVOCATION = 48;
		public const short SB_PGP_SIGTYPE_TIMESTAMP = 64;
		public const short SB_PGP_SIGTYPE_THIRDPARTY = 80;
		public const short SB_PGP_SIGTYPE_NOTSPECIFIED = 255;
		public const short SB_PGP_USERATTR_SUBPKT_IMAGE = 1;
		public const short SB_PGP_USERATTR_IMAGE_JPEG = 1;
		/// <summary>
		/// CONTIGUOUS and DISABLED share 32, and BUCKSTOP and WARNONLY share 128, so the value
		/// alone does not tell either pair apart.
		/// </summary>
		public const short SB_PGP_TRUST_BUCKSTOP = 128;
		public const short SB_PGP_TRUST_CHECKED = 64;
		public const short SB_PGP_TRUST_CONTIGUOUS = 32;
		public const short SB_PGP_TRUST_DISABLED = 32;
		public const short SB_PGP_TRUST_WARNONLY = 128;
		/// <summary>
		/// Key trust levels skip 3 and 4, as do the signature trust levels below, and both sets top
		/// out at 7.
		/// </summary>
		public const short SB_PGP_KEYTRUST_UNDEFINED = 0;
		public const short SB_PGP_KEYTRUST_UNKNOWN = 1;
		public const short SB_PGP_KEYTRUST_NOTTRUST = 2;
		public const short SB_PGP_KEYTRUST_USUALTRUST = 5;
		public const short SB_PGP_KEYTRUST_ALWAYSTRUST = 6;
		public const short SB_PGP_KEYTRUST_INKEYRING = 7;
		public const short SB_PGP_SIGTRUST_UNDEFINED = 0;
		public const short SB_PGP_SIGTRUST_UNKNOWN = 1;
		public const short SB_PGP_SIGTRUST_NOTTRUST = 2;
		public const short SB_PGP_SIGTRUST_REASONTRUST = 5;
		public const short SB_PGP_SIGTRUST_COMPLETETRUST = 6;
		public const short SB_PGP_SIGTRUST_ULTIMATETRUST = 7;
		public const short SB_PGP_UIDTRUST_UNDEFINED = 0;
		public const short SB_PGP_UIDTRUST_NOTTRUST = 1;
		public const short SB_PGP_UIDTRUST_MARGINALTRUST = 2;
		public const short SB_PGP_UIDTRUST_COMPLETETRUST = 3;
		public const short SB_PGP_REVOCATION_NOREASON = 0;
		public const short SB_PGP_REVOCATION_KEY_SUPERCEDED = 1;
		public const short SB_PGP_REVOCATION_KEY_COMPROMISED = 2;
		public const short SB_PGP_REVOCATION_KEY_RETIRED = 3;
		public const short SB_PGP_REVOCATION_UID_NOLONGERVALID = 32;
		public const short SB_PGP_ENCODING_AUTO = 0;
		public const short SB_PGP_ENCODING_BINARY = 1;
		public const short SB_PGP_ENCODING_UTF8 = 2;
		public const short SB_PGP_ENCODING_UTF16BE = 3;
		public const short SB_PGP_ENCODING_UTF16LE = 4;
		public const short SB_PGP_ENCODING_UTF32BE = 5;
		public const short SB_PGP_ENCODING_UTF32LE = 6;
		public const short SB_PGP_ENCODING_UNKNOWN = 100;
		/// <summary>
		/// Write flags combine bitwise. SIGHASHHEADER is 3 (bits 1 and 2) and SIGHASHTRAILER is 9
		/// (bits 1 and 8), so a test for the NOHEADER bit 1 also succeeds for either of them. V5
		/// and V6 take the separate bits 16 and 32.
		/// </summary>
		public const short SB_PGP_WRITEFLG_NOHEADER = 1;
		public const short SB_PGP_WRITEFLG_SIGHASHHEADER = 3;
		public const short SB_PGP_WRITEFLG_SIGONLYHASHED = 4;
		public const short SB_PGP_WRITEFLG_SIGHASHTRAILER = 9;
		public const short SB_PGP_WRITEFLG_V5 = 16;
		public const short SB_PGP_WRITEFLG_V6 = 32;
		/// <summary>
		/// NOSIGNATURES reuses 1, the value of NOHEADER, and WRITETRUST reuses 4, the value of
		/// SIGONLYHASHED, so the value alone does not tell either pair apart.
		/// </summary>
		public const short SB_PGP_WRITEFLG_NOSIGNATURES = 1;
		public const short SB_PGP_WRITEFLG_WRITETRUST = 4;
		/// <summary>
		/// 65536 is 2 to the 16th.
		/// </summary>
		public const int SB_PGP_MAX_SIGSTREAM_LENGTH = 65536;
		public const short eptOld = 0;
		public const short eptIntV1 = 1;
		public const short eptIntV2 = 2;
		/// <summary>
		/// Parallel to SKAlgorithmNames: the name at index i belongs to the identifier at index i,
		/// and each array holds 12 entries. The entries are not in identifier order, since CAST5
		/// (3) sits at index 8 after Twofish256. Mapping identifier 3 to "CAST5" therefore means
		/// searching this array for 3 and reading the name at the found index 8, and editing one
		/// array without the other shifts every later name. The short constants widen to int
		/// implicitly.
		/// </summary>
		public static readonly int[] SKAlgorithms = {SB_PGP_ALGORITHM_SK_PLAINTEXT, SB_PGP_ALGORITHM_SK_IDEA, SB_PGP_ALGORITHM_SK_3DES, SB_PGP_ALGORITHM_SK_BLOWFISH, SB_PGP_ALGORITHM_SK_AES128, SB_PGP_ALGORITHM_SK_AES192, SB_PGP_ALGORITHM_SK_AES256, SB_PGP_ALGORITHM_SK_TWOFISH256, SB_PGP_ALGORITHM_SK_CAST5, SB_PGP_ALGORITHM_SK_CAMELLIA128, SB_PGP_ALGORITHM_SK_CAMELLIA192, SB_PGP_ALGORITHM_SK_CAMELLIA256};
		public static readonly string[] SKAlgorithmNames = {"Plaintext", "IDEA", "3DES", "Blowfish", "AES128", "AES192", "AES256", "Twofish256", "CAST5", "Camellia128", "Camellia192", "Camellia256"};
		/// <summary>
		/// Here identifier and index coincide: GCM is 3, and AEADAlgorithmNames[3] is "GCM".
		/// </summary>
		public static readonly int[] AEADAlgorithms = {SB_PGP_ALGORITHM_AEAD_NONE, SB_PGP_ALGORITHM_AEAD_EAX, SB_PGP_ALGORITHM_AEAD_OCB, SB_PGP_ALGORITHM_AEAD_GCM};
		public static readonly string[] AEADAlgorithmNames = {"None", "EAX", "OCB", "GCM"};
		/// <summary>
		/// Byte constants assigned from string literals, which needs an implicit conversion from
		/// string on TByteArrayConst. BEGIN_LINE and END_LINE include a trailing space, so a match
		/// against them also checks the space after the word.
		/// </summary>
		public static readonly TByteArrayConst BEGIN_LINE = "BEGIN ";
		public static readonly TByteArrayConst END_LINE = "END ";
		/// <summary>
		/// In the OpenPGP cleartext signature framework, a dash-escaped line starts with a dash
		/// followed by a space.
		/// </summary>
		public static readonly TByteArrayConst DASHSPACE = "- ";
		public static readonly TByteArrayConst CLEARTEXT_ID = "-----BEGIN PGP SIGNED MESSAGE-----";
		public static readonly TByteArrayConst C_PGP_SIGN_DSS = "pgp-sign-dss";
		public static readonly TByteArrayConst C_PGP_SIGN_RSA = "pgp-sign-rsa";
		/// <summary>
		/// The four leading bytes 0, 0, 0, 12 form a 32-bit big-endian length, and 12 is the length
		/// of "pgp-sign-dss" that follows. The RSA variant has the same prefix because
		/// "pgp-sign-rsa" is also 12 characters.
		/// </summary>
		public static readonly TByteArrayConst C_PGP_SIGN_DSS_PREFIXED = "\0\0\0\x0Cpgp-sign-dss";
		public static readonly TByteArrayConst C_PGP_SIGN_RSA_PREFIXED = "\0\0\0\x0Cpgp-sign-rsa";
		/// <summary>
		/// Holds no instance state, so the constructor has nothing to set up.
		/// </summary>
		public __Global()
		{
		}
	}
	/// <summary>
	/// Empty subclass whose constructor only calls the empty base constructor.
	/// </summary>
	public class Unit : SBPGPConstants.__Global
	{
		public Unit() : base()
		{
		}
	}
}
