#pragma warning disable CS1591


namespace SBSSHConstants
{
	public partial class __Global
	{
		/// <summary>
		/// Codes 1 to 11 cover identification, packet, cipher and authentication failures. They sit
		/// apart from the 100s, 200s, 500s and 600s groups below, so the hundreds digit of a code
		/// shows which group it belongs to.
		/// </summary>
		public const int ERROR_SSH_INVALID_IDENTIFICATION_STRING = 1;
		public const int ERROR_SSH_INVALID_VERSION = 2;
		public const int ERROR_SSH_INVALID_MESSAGE_CODE = 3;
		public const int ERROR_SSH_INVALID_CRC = 4;
		public const int ERROR_SSH_INVALID_PACKET_TYPE = 5;
		public const int ERROR_SSH_INVALID_PACKET = 6;
		public const int ERROR_SSH_UNSUPPORTED_CIPHER = 7;
		public const int ERROR_SSH_UNSUPPORTED_AUTH_TYPE = 8;
		public const int ERROR_SSH_INVALID_RSA_CHALLENGE = 9;
		public const int ERROR_SSH_AUTHENTICATION_FAILED = 10;
		public const int ERROR_SSH_INVALID_PACKET_SIZE = 11;
		/// <summary>
		/// Codes 101 to 115 are the SSH_DISCONNECT_* reason codes plus 100, matched one for one by
		/// name. For example, SSH_DISCONNECT_MAC_ERROR is 5 and ERROR_SSH_INVALID_MAC is 105, and
		/// SSH_DISCONNECT_BY_APPLICATION is 11 and ERROR_SSH_APPLICATION_CLOSED is 111. Reason 4 is
		/// declared as SSH_DISCONNECT_RESERVED, and no error code here has the value 104.
		/// </summary>
		public const int ERROR_SSH_HOST_NOT_ALLOWED_TO_CONNECT = 101;
		public const int ERROR_SSH_PROTOCOL_ERROR = 102;
		public const int ERROR_SSH_KEY_EXCHANGE_FAILED = 103;
		public const int ERROR_SSH_INVALID_MAC = 105;
		public const int ERROR_SSH_COMPRESSION_ERROR = 106;
		public const int ERROR_SSH_SERVICE_NOT_AVAILABLE = 107;
		public const int ERROR_SSH_PROTOCOL_VERSION_NOT_SUPPORTED = 108;
		public const int ERROR_SSH_HOST_KEY_NOT_VERIFIABLE = 109;
		public const int ERROR_SSH_CONNECTION_LOST = 110;
		public const int ERROR_SSH_APPLICATION_CLOSED = 111;
		public const int ERROR_SSH_TOO_MANY_CONNECTIONS = 112;
		public const int ERROR_SSH_AUTH_CANCELLED_BY_USER = 113;
		public const int ERROR_SSH_NO_MORE_AUTH_METHODS_AVAILABLE = 114;
		public const int ERROR_SSH_ILLEGAL_USERNAME = 115;
		public const int ERROR_SSH_INTERNAL_ERROR = 200;
		public const int ERROR_SSH_NOT_CONNECTED = 222;
		public const int ERROR_SSH_CONNECTION_CANCELLED_BY_USER = 501;
		public const int ERROR_SSH_FORWARD_DISALLOWED = 502;
		public const int ERROR_SSH_ONKEYVALIDATE_NOT_ASSIGNED = 503;
		public const int ERROR_SSH_GSSKEX_SERVER_ERROR_MESSAGE = 601;
		public const int ERROR_SSH_GSSAPI_SERVER_ERROR_MESSAGE = 603;
		/// <summary>
		/// Each authentication type is a distinct power of two, so a set of types fits in one short
		/// combined with bitwise OR. For example, PUBLICKEY | PASSWORD gives 2 | 4 = 6, and (mask
		/// &amp; SSH_AUTH_TYPE_PASSWORD) != 0 tests membership. All eight flags together make 255.
		/// </summary>
		public const short SSH_AUTH_TYPE_RHOSTS = 1;
		public const short SSH_AUTH_TYPE_PUBLICKEY = 2;
		public const short SSH_AUTH_TYPE_PASSWORD = 4;
		public const short SSH_AUTH_TYPE_HOSTBASED = 8;
		public const short SSH_AUTH_TYPE_KEYBOARD = 16;
		public const short SSH_AUTH_TYPE_GSSAPI_WITH_MIC = 32;
		public const short SSH_AUTH_TYPE_GSSAPI_KEYEX = 64;
		public const short SSH_AUTH_TYPE_PUBLICKEYAGENT = 128;
		/// <summary>
		/// Encryption algorithm indices run from SSH_EA_FIRST (0) to SSH_EA_LAST (36), and every
		/// value in between is assigned once, so an inclusive loop from FIRST to LAST visits 37
		/// algorithms. FIRST shares its value with SSH_EA_3DES and is not a separate entry.
		/// </summary>
		public const short SSH_EA_FIRST = 0;
		public const short SSH_EA_3DES = 0;
		public const short SSH_EA_BLOWFISH = 1;
		public const short SSH_EA_TWOFISH256 = 2;
		public const short SSH_EA_TWOFISH192 = 3;
		public const short SSH_EA_TWOFISH128 = 4;
		public const short SSH_EA_AES256 = 5;
		public const short SSH_EA_AES192 = 6;
		public const short SSH_EA_AES128 = 7;
		public const short SSH_EA_SERPENT256 = 8;
		public const short SSH_EA_SERPENT192 = 9;
		public const short SSH_EA_SERPENT128 = 10;
		public const short SSH_EA_ARCFOUR = 11;
		public const short SSH_EA_IDEA = 12;
		public const short SSH_EA_CAST128 = 13;
		/// <summary>
		/// SSH_EA_NONE falls inside the FIRST to LAST range, so a loop over the whole range also
		/// reaches the no-encryption entry.
		/// </summary>
		public const short SSH_EA_NONE = 14;
		public const short SSH_EA_DES = 15;
		public const short SSH_EA_AES128_CTR = 16;
		public const short SSH_EA_AES192_CTR = 17;
		public const short SSH_EA_AES256_CTR = 18;
		public const short SSH_EA_3DES_CTR = 19;
		public const short SSH_EA_BLOWFISH_CTR = 20;
		public const short SSH_EA_TWOFISH128_CTR = 21;
		public const short SSH_EA_TWOFISH192_CTR = 22;
		public const short SSH_EA_TWOFISH256_CTR = 23;
		public const short SSH_EA_SERPENT128_CTR = 24;
		public const short SSH_EA_SERPENT192_CTR = 25;
		public const short SSH_EA_SERPENT256_CTR = 26;
		public const short SSH_EA_IDEA_CTR = 27;
		public const short SSH_EA_CAST128_CTR = 28;
		public const short SSH_EA_ARCFOUR128 = 29;
		public const short SSH_EA_ARCFOUR256 = 30;
		public const short SSH_EA_AES128_GCM = 31;
		public const short SSH_EA_AES256_GCM = 32;
		public const short SSH_EA_AES128_GCM_OPENSSH = 33;
		public const short SSH_EA_AES256_GCM_OPENSSH = 34;
		public const short SSH_EA_CHACHA20 = 35;
		public const short SSH_EA_CHACHA20_OPENSSH = 36;
		/// <summary>
		/// LAST equals the highest assigned index, SSH_EA_CHACHA20_OPENSSH. A new algorithm with a
		/// higher index must raise LAST as well, or loops bounded by LAST will not reach it.
		/// </summary>
		public const short SSH_EA_LAST = 36;
		/// <summary>
		/// Compression indices run from 0 to 2, and FIRST and LAST coincide with NONE and
		/// ZLIB_DELAYED.
		/// </summary>
		public const short SSH_CA_FIRST = 0;
		public const short SSH_CA_NONE = 0;
		public const short SSH_CA_ZLIB = 1;
		public const short SSH_CA_ZLIB_DELAYED = 2;
		public const short SSH_CA_LAST = 2;
		/// <summary>
		/// MAC indices run from 0 to 20 with every value used once, so a FIRST-to-LAST loop visits
		/// 21 entries. SSH_MA_NONE (4) lies inside that range.
		/// </summary>
		public const short SSH_MA_FIRST = 0;
		public const short SSH_MA_HMAC_SHA1 = 0;
		public const short SSH_MA_HMAC_SHA1_96 = 1;
		public const short SSH_MA_HMAC_MD5 = 2;
		public const short SSH_MA_HMAC_MD5_96 = 3;
		public const short SSH_MA_NONE = 4;
		public const short SSH_MA_HMAC_RIPEMD160 = 5;
		public const short SSH_MA_HMAC_RIPEMD = 6;
		public const short SSH_MA_HMAC_RIPEMD_OPENSSH = 7;
		public const short SSH_MA_HMAC_SHA256 = 8;
		public const short SSH_MA_HMAC_SHA256_96 = 9;
		public const short SSH_MA_UMAC32 = 10;
		public const short SSH_MA_UMAC64 = 11;
		public const short SSH_MA_UMAC96 = 12;
		public const short SSH_MA_UMAC128 = 13;
		public const short SSH_MA_HMAC_SHA2_256 = 14;
		public const short SSH_MA_HMAC_SHA2_512 = 15;
		public const short SSH_MA_AES128_GCM = 16;
		public const short SSH_MA_AES256_GCM = 17;
		public const short SSH_MA_POLY1305 = 18;
		public const short SSH_MA_HMAC_SHA2_256_ETM = 19;
		public const short SSH_MA_HMAC_SHA2_512_ETM = 20;
		public const short SSH_MA_LAST = 20;
		/// <summary>
		/// Curve indices run from 0 to 13. The order from NIST_P256 through CURVE25519 is repeated
		/// in the ECDH key-exchange group (shifted by 6), the ECDSA key group (shifted by 8) and
		/// the X.509 ECDSA group (shifted by 24).
		/// </summary>
		public const short SSH_EC_FIRST = 0;
		public const short SSH_EC_NIST_P256 = 0;
		public const short SSH_EC_NIST_P384 = 1;
		public const short SSH_EC_NIST_P521 = 2;
		public const short SSH_EC_NIST_K163 = 3;
		public const short SSH_EC_NIST_P192 = 4;
		public const short SSH_EC_NIST_P224 = 5;
		public const short SSH_EC_NIST_K233 = 6;
		public const short SSH_EC_NIST_B233 = 7;
		public const short SSH_EC_NIST_K283 = 8;
		public const short SSH_EC_NIST_K409 = 9;
		public const short SSH_EC_NIST_B409 = 10;
		public const short SSH_EC_NIST_K571 = 11;
		public const short SSH_EC_CURVE25519 = 12;
		public const short SSH_EC_CURVE448 = 13;
		/// <summary>
		/// SSH_EC_CURVE448 (13) has no counterpart in the ECDH key-exchange range, which ends at
		/// CURVE25519. Key exchange over it has the separate index SSH_KEX_CURVE448.
		/// </summary>
		public const short SSH_EC_LAST = 13;
		/// <summary>
		/// SSH_KEX_FIRST is 0, which is SSH_KEX_DH_GROUP_EXCHANGE and not SSH_KEX_DH_GROUP (1). A
		/// loop from FIRST therefore begins with group exchange.
		/// </summary>
		public const short SSH_KEX_FIRST = 0;
		public const short SSH_KEX_DH_GROUP = 1;
		public const short SSH_KEX_DH_GROUP_EXCHANGE = 0;
		public const short SSH_KEX_DH_GROUP_14 = 2;
		public const short SSH_KEX_DH_GROUP_EXCHANGE256 = 3;
		/// <summary>
		/// SSH_KEX_COMMON_LAST (3) closes the first subrange, indices 0 to 3, which holds the four
		/// plain Diffie-Hellman methods.
		/// </summary>
		public const short SSH_KEX_COMMON_LAST = 3;
		public const short SSH_KEX_RSA1024_SHA1 = 4;
		public const short SSH_KEX_RSA2048_SHA256 = 5;
		/// <summary>
		/// ECDH_FIRST and ECDH_LAST bound the subrange 6 to 18. A curve index maps to its ECDH
		/// method by adding 6: SSH_EC_NIST_P384 (1) becomes SSH_KEX_ECDH_NIST_P384 (7), and
		/// SSH_EC_CURVE25519 (12) becomes SSH_KEX_ECDH_CURVE25519 (18).
		/// </summary>
		public const short SSH_KEX_ECDH_FIRST = 6;
		public const short SSH_KEX_ECDH_NIST_P256 = 6;
		public const short SSH_KEX_ECDH_NIST_P384 = 7;
		public const short SSH_KEX_ECDH_NIST_P521 = 8;
		public const short SSH_KEX_ECDH_NIST_K163 = 9;
		public const short SSH_KEX_ECDH_NIST_P192 = 10;
		public const short SSH_KEX_ECDH_NIST_P224 = 11;
		public const short SSH_KEX_ECDH_NIST_K233 = 12;
		public const short SSH_KEX_ECDH_NIST_B233 = 13;
		public const short SSH_KEX_ECDH_NIST_K283 = 14;
		public const short SSH_KEX_ECDH_NIST_K409 = 15;
		public const short SSH_KEX_ECDH_NIST_B409 = 16;
		public const short SSH_KEX_ECDH_NIST_K571 = 17;
		public const short SSH_KEX_ECDH_CURVE25519 = 18;
		public const short SSH_KEX_ECDH_LAST = 18;
		/// <summary>
		/// SSH_KEX_CURVE25519 (19) lies outside the ECDH subrange, so it is a separate index from
		/// SSH_KEX_ECDH_CURVE25519 (18), and a check bounded by ECDH_FIRST and ECDH_LAST excludes
		/// it.
		/// </summary>
		public const short SSH_KEX_CURVE25519 = 19;
		public const short SSH_KEX_CURVE448 = 20;
		public const short SSH_KEX_GSS_GROUP_EXCHANGE = 21;
		public const short SSH_KEX_GSS_GROUP = 22;
		public const short SSH_KEX_GSS_GROUP_14 = 23;
		public const short SSH_KEX_DH_GROUP_14_SHA256 = 24;
		public const short SSH_KEX_DH_GROUP_15_SHA512 = 25;
		public const short SSH_KEX_DH_GROUP_16_SHA512 = 26;
		public const short SSH_KEX_DH_GROUP_17_SHA512 = 27;
		public const short SSH_KEX_DH_GROUP_18_SHA512 = 28;
		public const short SSH_KEX_MLKEM768_NISTP256_SHA256 = 29;
		public const short SSH_KEX_MLKEM1024_NISTP384_SHA384 = 30;
		public const short SSH_KEX_MLKEM768_X25519_SHA256 = 31;
		/// <summary>
		/// Key-exchange indices 0 to 31 are all used, so SSH_KEX_LAST is the count minus one.
		/// </summary>
		public const short SSH_KEX_LAST = 31;
		/// <summary>
		/// Public-key indices run from 0 to 60 without gaps and contain two labelled subranges.
		/// ECDSA is 8 to 20, which is the curve index plus 8: SSH_EC_NIST_P521 (2) becomes
		/// SSH_PK_ECDSA_NIST_P521 (10). X.509 ECDSA is 24 to 36, which is the curve index plus 24.
		/// </summary>
		public const short SSH_PK_FIRST = 0;
		public const short SSH_PK_DSS = 0;
		public const short SSH_PK_RSA = 1;
		public const short SSH_PK_X509_SIGN_RSA = 2;
		public const short SSH_PK_X509_SIGN_DSS = 3;
		public const short SSH_PK_SPKI_SIGN_RSA = 4;
		public const short SSH_PK_SPKI_SIGN_DSS = 5;
		public const short SSH_PK_PGP_SIGN_RSA = 6;
		public const short SSH_PK_PGP_SIGN_DSS = 7;
		public const short SSH_PK_ECDSA_FIRST = 8;
		public const short SSH_PK_ECDSA_NIST_P256 = 8;
		public const short SSH_PK_ECDSA_NIST_P384 = 9;
		public const short SSH_PK_ECDSA_NIST_P521 = 10;
		public const short SSH_PK_ECDSA_NIST_K163 = 11;
		public const short SSH_PK_ECDSA_NIST_P192 = 12;
		public const short SSH_PK_ECDSA_NIST_P224 = 13;
		public const short SSH_PK_ECDSA_NIST_K233 = 14;
		public const short SSH_PK_ECDSA_NIST_B233 = 15;
		public const short SSH_PK_ECDSA_NIST_K283 = 16;
		public const short SSH_PK_ECDSA_NIST_K409 = 17;
		public const short SSH_PK_ECDSA_NIST_B409 = 18;
		public const short SSH_PK_ECDSA_NIST_K571 = 19;
		public const short SSH_PK_ECDSA_CURVE25519 = 20;
		public const short SSH_PK_ECDSA_LAST = 20;
		public const short SSH_PK_X509_SSH_RSA = 21;
		public const short SSH_PK_X509_SSH_DSS = 22;
		public const short SSH_PK_X509_RSA2048_SHA256 = 23;
		/// <summary>
		/// This subrange uses the same curve order as SSH_PK_ECDSA_FIRST, 16 positions higher. For
		/// example, SSH_PK_ECDSA_NIST_K163 (11) lines up with SSH_PK_X509_ECDSA_SHA2_NIST_K163
		/// (27).
		/// </summary>
		public const short SSH_PK_X509_ECDSA_SHA2_FIRST = 24;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_P256 = 24;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_P384 = 25;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_P521 = 26;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_K163 = 27;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_P192 = 28;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_P224 = 29;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_K233 = 30;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_B233 = 31;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_K283 = 32;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_K409 = 33;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_B409 = 34;
		public const short SSH_PK_X509_ECDSA_SHA2_NIST_K571 = 35;
		public const short SSH_PK_X509_ECDSA_SHA2_CURVE25519 = 36;
		public const short SSH_PK_X509_ECDSA_SHA2_LAST = 36;
		/// <summary>
		/// The indices from 37 to 60 follow the last labelled subrange and carry no subrange
		/// bounds, so only SSH_PK_LAST (60) covers them.
		/// </summary>
		public const short SSH_PK_ED25519 = 37;
		public const short SSH_PK_ED448 = 38;
		public const short SSH_PK_RSA_SHA256 = 39;
		public const short SSH_PK_RSA_SHA512 = 40;
		public const short SSH_PK_MLDSA_44 = 41;
		public const short SSH_PK_MLDSA_65 = 42;
		public const short SSH_PK_MLDSA_87 = 43;
		public const short SSH_PK_ECDSA_SK = 44;
		public const short SSH_PK_ED25519_SK = 45;
		public const short SSH_PK_RSA_CERT = 46;
		public const short SSH_PK_RSA_SHA256_CERT = 47;
		public const short SSH_PK_RSA_SHA512_CERT = 48;
		public const short SSH_PK_ECDSA_SHA2_NISTP256_CERT = 49;
		public const short SSH_PK_ECDSA_SHA2_NISTP384_CERT = 50;
		public const short SSH_PK_ECDSA_SHA2_NISTP521_CERT = 51;
		public const short SSH_PK_ED25519_CERT = 52;
		public const short SSH_PK_ED448_CERT = 53;
		public const short SSH_PK_RSA_CERT_V01 = 54;
		public const short SSH_PK_RSA_SHA256_CERT_V01 = 55;
		public const short SSH_PK_RSA_SHA512_CERT_V01 = 56;
		public const short SSH_PK_ECDSA_SHA2_NISTP256_CERT_V01 = 57;
		public const short SSH_PK_ECDSA_SHA2_NISTP384_CERT_V01 = 58;
		public const short SSH_PK_ECDSA_SHA2_NISTP521_CERT_V01 = 59;
		public const short SSH_PK_ED25519_CERT_V01 = 60;
		public const short SSH_PK_LAST = 60;
		/// <summary>
		/// SSH_PK_NULL (255) is far above SSH_PK_LAST, so no loop from FIRST to LAST ever produces
		/// it. Because of that it can stand for "no key algorithm" without clashing with a real
		/// index.
		/// </summary>
		public const short SSH_PK_NULL = 255;
		/// <summary>
		/// The first pair of tunnel error values, 1 and 2, is reused by the next four constants.
		/// SSH_TUNNEL_ERROR_FORWARD_DISALLOWED and SSH_TUNNEL_ERROR_ADMINISTRATIVELY_PROHIBITED are
		/// both 1, so the bare number does not tell them apart.
		/// </summary>
		public const int SSH_TUNNEL_ERROR_FORWARD_DISALLOWED = 1;
		public const int SSH_TUNNEL_ERROR_SERVER_ERROR = 2;
		public const int SSH_TUNNEL_ERROR_ADMINISTRATIVELY_PROHIBITED = 1;
		public const int SSH_TUNNEL_ERROR_CONNECT_FAILED = 2;
		public const int SSH_TUNNEL_ERROR_UNKNOWN_CHANNEL_TYPE = 3;
		public const int SSH_TUNNEL_ERROR_RESOURCE_SHORTAGE = 4;
		/// <summary>
		/// Tunnel errors 700 to 705 form their own range, clear of the 1 to 4 values above and of
		/// the ERROR_SSH_* codes.
		/// </summary>
		public const int SSH_TUNNEL_ERROR_ALREADY_CONNECTED = 700;
		public const int SSH_TUNNEL_ERROR_NOT_BOUND_TO_SSH_CLASS = 701;
		public const int SSH_TUNNEL_ERROR_SSH_NOT_CONNECTED = 702;
		public const int SSH_TUNNEL_ERROR_UNSUPPORTED_BY_SSH_VERSION = 703;
		public const int SSH_TUNNEL_ERROR_UNSUPPORTED_ACTION = 704;
		public const int SSH_TUNNEL_ERROR_OPEN_FAILED = 705;
		/// <summary>
		/// Debug levels rise from 1 to 4, so each level is larger than the ones before it and can
		/// be compared with &gt;= as a threshold.
		/// </summary>
		public const int SSH_DEBUG_LEVEL_GLOBAL_EVENTS = 1;
		public const int SSH_DEBUG_LEVEL_ALL_EVENTS = 2;
		public const int SSH_DEBUG_LEVEL_PACKET_DATA = 3;
		public const int SSH_DEBUG_LEVEL_BUGSEARCH = 4;
		/// <summary>
		/// Fixed buffer lengths and limits. OUT_BUFFER_SIZE and COMPR_BUFFER_SIZE hold the same
		/// value, and IN_BUFFER_SIZE is larger than both.
		/// </summary>
		public const int IN_BUFFER_SIZE = 263168;
		public const int OUT_BUFFER_SIZE = 132072;
		public const int COMPR_BUFFER_SIZE = 132072;
		/// <summary>
		/// IDENTIFICATION_STRING_SIZE is 255, the largest value that fits in one byte.
		/// </summary>
		public const int IDENTIFICATION_STRING_SIZE = 255;
		/// <summary>
		/// The certificate and OCSP limits are both 32768, and SB_SSH_MAX_CERT_COUNT caps the count
		/// separately at 1000.
		/// </summary>
		public const int SB_SSH_MAX_CERT_LENGTH = 32768;
		public const int SB_SSH_MAX_OCSP_LENGTH = 32768;
		public const int SB_SSH_MAX_CERT_COUNT = 1000;
		/// <summary>
		/// Message numbers for protocol version 1 begin at SSH1_MSG_NONE (0) and rise through
		/// SSH1_MSG_AUTH_TIS_RESPONSE (41).
		/// </summary>
		public const int SSH1_MSG_NONE = 0;
		public const int SSH1_MSG_DISCONNECT = 1;
		public const int SSH1_MSG_PUBLIC_KEY = 2;
		public const int SSH1_MSG_SESSION_KEY = 3;
		public const int SSH1_MSG_USER = 4;
		public const int SSH1_MSG_AUTH_RHOSTS = 5;
		public const int SSH1_MSG_AUTH_RSA = 6;
		public const int SSH1_MSG_AUTH_RSA_CHALLENGE = 7;
		public const int SSH1_MSG_AUTH_RSA_RESPONSE = 8;
		public const int SSH1_MSG_AUTH_PASSWORD = 9;
		public const int SSH1_MSG_REQUEST_PTY = 10;
		public const int SSH1_MSG_WINDOW_SIZE = 11;
		public const int SSH1_MSG_EXEC_SHELL = 12;
		public const int SSH1_MSG_EXEC_CMD = 13;
		public const int SSH1_MSG_SUCCESS = 14;
		public const int SSH1_MSG_FAILURE = 15;
		public const int SSH1_MSG_STDIN_DATA = 16;
		public const int SSH1_MSG_STDOUT_DATA = 17;
		public const int SSH1_MSG_STDERR_DATA = 18;
		public const int SSH1_MSG_EOF = 19;
		public const int SSH1_MSG_EXIT_STATUS = 20;
		public const int SSH1_MSG_CHANNEL_OPEN_CONFIRMATION = 21;
		public const int SSH1_MSG_CHANNEL_OPEN_FAILURE = 22;
		public const int SSH1_MSG_CHANNEL_DATA = 23;
		public const int SSH1_MSG_CHANNEL_CLOSE = 24;
		public const int SSH1_MSG_CHANNEL_CLOSE_CONFIRMATION = 25;
		public const int SSH1_MSG_X11_OPEN = 27;
		public const int SSH1_MSG_PORT_FORWARD_REQUEST = 28;
		public const int SSH1_MSG_PORT_OPEN = 29;
		public const int SSH1_MSG_AGENT_REQUEST_FORWARDING = 30;
		public const int SSH1_MSG_AGENT_OPEN = 31;
		public const int SSH1_MSG_IGNORE = 32;
		public const int SSH1_MSG_EXIT_CONFIRMATION = 33;
		public const int SSH1_MSG_X11_REQUEST_FORWARDING = 34;
		public const int SSH1_MSG_AUTH_RHOSTS_RSA = 35;
		public const int SSH1_MSG_DEBUG = 36;
		public const int SSH1_MSG_REQUEST_COMPRESSION = 37;
		public const int SSH1_MSG_AUTH_TIS = 39;
		public const int SSH1_MSG_AUTH_TIS_CHALLENGE = 40;
		public const int SSH1_MSG_AUTH_TIS_RESPONSE = 41;
		/// <summary>
		/// Cipher numbers for protocol version 1 are declared as int values, apart from the short
		/// SSH_EA_* indices, and the two sets are numbered independently.
		/// </summary>
		public const int SSH1_CIPHER_NONE = 0;
		public const int SSH1_CIPHER_IDEA = 1;
		public const int SSH1_CIPHER_DES = 2;
		public const int SSH1_CIPHER_3DES = 3;
		public const int SSH1_CIPHER_RC4 = 5;
		public const int SSH1_CIPHER_BLOWFISH = 6;
		/// <summary>
		/// Authentication numbers for protocol version 1 run from 1 to 6 in sequence. They are not
		/// bit flags like the SSH_AUTH_TYPE_* values.
		/// </summary>
		public const int SSH1_AUTH_RHOSTS = 1;
		public const int SSH1_AUTH_RSA = 2;
		public const int SSH1_AUTH_PASSWORD = 3;
		public const int SSH1_AUTH_RHOSTS_RSA = 4;
		public const int SSH1_AUTH_TIS = 5;
		public const int SSH1_AUTH_KERBEROS = 6;
		/// <summary>
		/// Message numbers for protocol version 2 begin at SSH2_MSG_DISCONNECT (1). Transport
		/// messages take values below 20, and key-exchange negotiation begins at KEXINIT (20).
		/// </summary>
		public const int SSH2_MSG_DISCONNECT = 1;
		public const int SSH2_MSG_IGNORE = 2;
		public const int SSH2_MSG_UNIMPLEMENTED = 3;
		public const int SSH2_MSG_DEBUG = 4;
		public const int SSH2_MSG_SERVICE_REQUEST = 5;
		public const int SSH2_MSG_SERVICE_ACCEPT = 6;
		public const int SSH2_MSG_EXT_INFO = 7;
		public const int SSH2_MSG_KEXINIT = 20;
		public const int SSH2_MSG_NEWKEYS = 21;
		/// <summary>
		/// Values 30 to 34 are reused by every key-exchange method: 30 is KEXDH_INIT,
		/// KEXRSA_PUBKEY, KEX_ECDH_INIT, KEX_HYBRID_INIT and KEXGSS_INIT. A handler receiving 31
		/// must know the negotiated method to read it as KEXDH_REPLY, KEX_DH_GEX_GROUP,
		/// KEXRSA_SECRET, KEX_ECDH_REPLY, KEX_HYBRID_REPLY or KEXGSS_CONTINUE.
		/// </summary>
		public const int SSH2_MSG_KEXDH_INIT = 30;
		public const int SSH2_MSG_KEXDH_REPLY = 31;
		/// <summary>
		/// KEX_DH_GEX_REQUEST is 34, higher than the GEX_GROUP, INIT and REPLY values (31 to 33)
		/// that it precedes in name. It also shares 34 with SSH_MSG_KEXGSS_ERROR.
		/// </summary>
		public const int SSH2_MSG_KEX_DH_GEX_REQUEST = 34;
		public const int SSH2_MSG_KEX_DH_GEX_GROUP = 31;
		public const int SSH2_MSG_KEX_DH_GEX_INIT = 32;
		public const int SSH2_MSG_KEX_DH_GEX_REPLY = 33;
		public const int SSH2_MSG_KEXRSA_PUBKEY = 30;
		public const int SSH2_MSG_KEXRSA_SECRET = 31;
		public const int SSH2_MSG_KEXRSA_DONE = 32;
		public const int SSH2_MSG_KEX_ECDH_INIT = 30;
		public const int SSH2_MSG_KEX_ECDH_REPLY = 31;
		public const int SSH2_MSG_KEX_HYBRID_INIT = 30;
		public const int SSH2_MSG_KEX_HYBRID_REPLY = 31;
		public const int SSH2_MSG_USERAUTH_REQUEST = 50;
		public const int SSH2_MSG_USERAUTH_FAILURE = 51;
		public const int SSH2_MSG_USERAUTH_SUCCESS = 52;
		public const int SSH2_MSG_USERAUTH_BANNER = 53;
		/// <summary>
		/// Value 60 is shared by USERAUTH_PK_OK, USERAUTH_INFO_REQUEST, USERAUTH_PASSWD_CHANGEREQ
		/// and SSH_MSG_USERAUTH_GSSAPI_RESPONSE. Its meaning depends on which authentication
		/// request is pending.
		/// </summary>
		public const int SSH2_MSG_USERAUTH_PK_OK = 60;
		public const int SSH2_MSG_USERAUTH_INFO_REQUEST = 60;
		public const int SSH2_MSG_USERAUTH_PASSWD_CHANGEREQ = 60;
		/// <summary>
		/// Value 61 is also used by SSH_MSG_USERAUTH_GSSAPI_TOKEN, so the authentication method in
		/// progress decides how it is parsed.
		/// </summary>
		public const int SSH2_MSG_USERAUTH_INFO_RESPONSE = 61;
		public const int SSH2_MSG_GLOBAL_REQUEST = 80;
		public const int SSH2_MSG_REQUEST_SUCCESS = 81;
		public const int SSH2_MSG_REQUEST_FAILURE = 82;
		public const int SSH2_MSG_CHANNEL_OPEN = 90;
		public const int SSH2_MSG_CHANNEL_OPEN_CONFIRMATION = 91;
		public const int SSH2_MSG_CHANNEL_OPEN_FAILURE = 92;
		public const int SSH2_MSG_CHANNEL_WINDOW_ADJUST = 93;
		public const int SSH2_MSG_CHANNEL_DATA = 94;
		public const int SSH2_MSG_CHANNEL_EXTENDED_DATA = 95;
		public const int SSH2_MSG_CHANNEL_EOF = 96;
		public const int SSH2_MSG_CHANNEL_CLOSE = 97;
		public const int SSH2_MSG_CHANNEL_REQUEST = 98;
		public const int SSH2_MSG_CHANNEL_SUCCESS = 99;
		public const int SSH2_MSG_CHANNEL_FAILURE = 100;
		/// <summary>
		/// GSS key-exchange messages take 30 to 34 and 40 to 41, and GSSAPI authentication messages
		/// take 60 to 66. Both sets overlap the SSH2_MSG_* values above.
		/// </summary>
		public const int SSH_MSG_KEXGSS_INIT = 30;
		public const int SSH_MSG_KEXGSS_CONTINUE = 31;
		public const int SSH_MSG_KEXGSS_COMPLETE = 32;
		public const int SSH_MSG_KEXGSS_HOSTKEY = 33;
		public const int SSH_MSG_KEXGSS_ERROR = 34;
		public const int SSH_MSG_KEXGSS_GROUPREQ = 40;
		public const int SSH_MSG_KEXGSS_GROUP = 41;
		public const int SSH_MSG_USERAUTH_GSSAPI_RESPONSE = 60;
		public const int SSH_MSG_USERAUTH_GSSAPI_TOKEN = 61;
		public const int SSH_MSG_USERAUTH_GSSAPI_EXCHANGE_COMPLETE = 63;
		public const int SSH_MSG_USERAUTH_GSSAPI_ERROR = 64;
		public const int SSH_MSG_USERAUTH_GSSAPI_ERRTOK = 65;
		public const int SSH_MSG_USERAUTH_GSSAPI_MIC = 66;
		/// <summary>
		/// SSH_EXTENDED_DATA_STDERR is 1.
		/// </summary>
		public const int SSH_EXTENDED_DATA_STDERR = 1;
		/// <summary>
		/// Disconnect reason codes run from 1 to 15 without gaps. Each one lines up with an
		/// ERROR_SSH_* code of the same name that is 100 higher.
		/// </summary>
		public const int SSH_DISCONNECT_HOST_NOT_ALLOWED_TO_CONNECT = 1;
		public const int SSH_DISCONNECT_PROTOCOL_ERROR = 2;
		public const int SSH_DISCONNECT_KEY_EXCHANGE_FAILED = 3;
		public const int SSH_DISCONNECT_RESERVED = 4;
		public const int SSH_DISCONNECT_MAC_ERROR = 5;
		public const int SSH_DISCONNECT_COMPRESSION_ERROR = 6;
		public const int SSH_DISCONNECT_SERVICE_NOT_AVAILABLE = 7;
		public const int SSH_DISCONNECT_PROTOCOL_VERSION_NOT_SUPPORTED = 8;
		public const int SSH_DISCONNECT_HOST_KEY_NOT_VERIFIABLE = 9;
		public const int SSH_DISCONNECT_CONNECTION_LOST = 10;
		public const int SSH_DISCONNECT_BY_APPLICATION = 11;
		public const int SSH_DISCONNECT_TOO_MANY_CONNECTIONS = 12;
		public const int SSH_DISCONNECT_AUTH_CANCELLED_BY_USER = 13;
		public const int SSH_DISCONNECT_NO_MORE_AUTH_METHODS_AVAILABLE = 14;
		public const int SSH_DISCONNECT_ILLEGAL_USER_NAME = 15;
		public const int SSH2_HASH_ALG_SHA1 = 1;
		/// <summary>
		/// The three compression name strings are listed in the same order as SSH_CA_NONE,
		/// SSH_CA_ZLIB and SSH_CA_ZLIB_DELAYED.
		/// </summary>
		public const string STR_COMPRESS_ALG_NONE = "none";
		public const string STR_COMPRESS_ALG_ZLIB = "zlib";
		public const string STR_COMPRESS_ALG_ZLIB_DELAYED = "zlib@openssh.com";
		/// <summary>
		/// Internal connection types run from 0 to 3, where 0 is NONE, so a zero-initialised field
		/// already reads as no type.
		/// </summary>
		public const int SSH2_CONN_INTERNAL_TYPE_NONE = 0;
		public const int SSH2_CONN_INTERNAL_TYPE_SESSION = 1;
		public const int SSH_CONN_INTERNAL_TYPE_COMMAND = 2;
		public const int SSH_CONN_INTERNAL_TYPE_SHELL = 3;
		/// <summary>
		/// Connection states rise from BEFORE (0) to BOUND_X_REQUEST_SENT (11). Zero marks the
		/// state before any session exists.
		/// </summary>
		public const int SSH2_CONN_INTERNAL_STATE_BEFORE = 0;
		public const int SSH2_CONN_INTERNAL_STATE_SESSION_OPENED = 1;
		public const int SSH2_CONN_INTERNAL_STATE_PTY_REQUEST_SENT = 2;
		public const int SSH2_CONN_INTERNAL_STATE_PTY_ALLOCATED = 3;
		public const int SSH2_CONN_INTERNAL_STATE_ENVIRONMENT_SENT = 4;
		public const int SSH2_CONN_INTERNAL_STATE_ENVIRONMENT_PASSED = 5;
		public const int SSH2_CONN_INTERNAL_STATE_SHELL_REQUEST_SENT = 6;
		public const int SSH2_CONN_INTERNAL_STATE_SHELL_STARTED = 7;
		public const int SSH2_CONN_INTERNAL_STATE_EXEC_REQUEST_SENT = 8;
		public const int SSH2_CONN_INTERNAL_STATE_SUBSYSTEM_REQUEST_SENT = 9;
		public const int SSH2_CONN_INTERNAL_STATE_X_REQUEST_SENT = 10;
		public const int SSH2_CONN_INTERNAL_STATE_BOUND_X_REQUEST_SENT = 11;
		/// <summary>
		/// SSH1_SESS_TYPE_NONE is 3, not 0, so a zero-initialised int matches none of these three
		/// session types.
		/// </summary>
		public const int SSH1_SESS_TYPE_SHELL = 1;
		public const int SSH1_SESS_TYPE_COMMAND = 2;
		public const int SSH1_SESS_TYPE_NONE = 3;
		/// <summary>
		/// Authentication states start at 1, so 0 matches none of them.
		/// </summary>
		public const int SSH2_AUTH_STATE_NONE = 1;
		public const int SSH2_AUTH_STATE_PK = 2;
		public const int SSH2_AUTH_STATE_HOSTBASED = 3;
		public const int SSH2_AUTH_STATE_PASSWORD = 4;
		/// <summary>
		/// The uint type and u suffix are needed because this value is larger than int.MaxValue
		/// (2147483647).
		/// </summary>
		public const uint SSHCOMKEY_ORIG_MAGIC = 3958992703u;
		/// <summary>
		/// Text values grouped under the SSH_LEGACY_ prefix. "mod_sftp/0.9." is a prefix of
		/// "mod_sftp/0.9.7", so a StartsWith test against the shorter string also matches text that
		/// begins with the longer one.
		/// </summary>
		public const string SSH_LEGACY_NOS_SERVER = "NOS-SSH";
		public const string SSH_LEGACY_TECTIA_LEGACY = "SSH Secure Shell Windows NT Server";
		public const string SSH_LEGACY_OPENSSH_361P2 = "OpenSSH_3.6.1p2";
		public const string SSH_LEGACY_TRU64 = "Tru64";
		public const string SSH_LEGACY_MOD_SFTP_097 = "mod_sftp/0.9.7";
		public const string SSH_LEGACY_MOD_SFTP_09X = "mod_sftp/0.9.";
		public const string SSH_LEGACY_SECURELINK = "SecureLink SSH Server";
		public const string SSH_LEGACY_INTEGRATED = "Integrated SSH Server";
		/// <summary>
		/// Both header strings end with a colon and a space. Text that follows a match starts
		/// directly after the space.
		/// </summary>
		public const string SSHKEY_HEADER_SUBJECT = "Subject: ";
		public const string SSHKEY_HEADER_COMMENT = "Comment: ";
		/// <summary>
		/// Fixed message texts. The SDisconnect* names pair with ERROR_SSH_* codes of similar
		/// wording, for example SDisconnectInvalidMAC with ERROR_SSH_INVALID_MAC.
		/// </summary>
		public const string SInvalidTunnelType = "Invalid tunnel type";
		public const string SInvalidSize = "Invalid size";
		public const string SDisconnectInvalidPacketSize = "Invalid packet size";
		public const string SDisconnectConnectionClosed = "Connection closed";
		public const string SDisconnectInvalidPacket = "Invalid packet";
		public const string SDisconnectInvalidCRC = "Invalid CRC checksum";
		public const string SDisconnectInvalidPacketType = "Invalid packet type";
		public const string SDisconnectUnsupportedCipher = "Unsupported cipher";
		public const string SDisconnectUnsupportedAuthType = "Unsupported AUTH type";
		public const string SDisconnectInvalidRSAChallenge = "Invalid RSA challenge";
		public const string SDisconnectAuthenticationFailed = "Authentication failed";
		public const string SDisconnectInternalError = "Internal error";
		public const string SDisconnectHostKeyNotVerifiable = "Host key not verifiable";
		public const string SDisconnectInvalidMAC = "Invalid MAC";
		public const string SDisconnectKeyExchangeFailed = "Key exchange failed";
		public const string SDisconnectNoMoreAuthMethodsAvailable = "No more authentication methods available";
		public const string SDisconnectInvalidChannelID = "Invalid channel ID";
		public const string SDisconnectBadService = "Bad service id";
		/// <summary>
		/// The value says the exception using this text is raised and handled internally and can be
		/// ignored.
		/// </summary>
		public const string SInternalUsedException = "Internally used and handled exception. Please ignore.";
		public const string SForbidden = "Forbidden";
		public const string SCertAlgDoesNotMatchSSH = "Certificate algorithm does not match the negotiated one";
		public const string SBadCertificate = "Bad certificate";
		/// <summary>
		/// The two OnKeyValidate texts differ in length. SUnassignedValidationHandler also tells
		/// the reader to handle that event and put key validation code in it.
		/// </summary>
		public const string SOnKeyValidateNotAssigned = "OnKeyValidate event handler is not assigned to the event";
		public const string SUnassignedValidationHandler = "Key validation handler is not assigned. Please handle the OnKeyValidate event and implement proper key validation code there.";
		public const string SNullArgument = "Listing argument shouldn't be equal to null";
		public const string SCannotInitializeObfuscation = "Cannot initialize obfuscation";
		/// <summary>
		/// The text names ECDSA curves, while the SSH_EC_* indices above also include CURVE25519
		/// and CURVE448.
		/// </summary>
		public const string SUnsupportedCurve = "Unsupported ECDSA curve";
	}
}
