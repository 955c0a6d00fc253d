// Written from their callers (the built-in EC/GOST keys, SBECDSA): standard curve and parameter-set OIDs absent from the
// first commit's constant tables (SEC 2 / X9.62 curves, RFC 8410 X25519, RFC 4357 CryptoPro parameter sets).
namespace SBConstants
{
	public partial class __Global
	{
		public static readonly byte[] SB_OID_EC_SECP192R1 = new byte[] { 0x2a, 0x86, 0x48, 0xce, 0x3d, 0x03, 0x01, 0x01 }; // 1.2.840.10045.3.1.1
		public static readonly byte[] SB_OID_EC_SECP224R1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x21 }; // 1.3.132.0.33
		public static readonly byte[] SB_OID_EC_SECP256R1 = new byte[] { 0x2a, 0x86, 0x48, 0xce, 0x3d, 0x03, 0x01, 0x07 }; // 1.2.840.10045.3.1.7
		public static readonly byte[] SB_OID_EC_SECP384R1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x22 }; // 1.3.132.0.34
		public static readonly byte[] SB_OID_EC_SECP521R1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x23 }; // 1.3.132.0.35
		public static readonly byte[] SB_OID_EC_SECT163K1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x01 }; // 1.3.132.0.1
		public static readonly byte[] SB_OID_EC_SECT233K1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x1a }; // 1.3.132.0.26
		public static readonly byte[] SB_OID_EC_SECT233R1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x1b }; // 1.3.132.0.27
		public static readonly byte[] SB_OID_EC_SECT283K1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x10 }; // 1.3.132.0.16
		public static readonly byte[] SB_OID_EC_SECT409K1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x24 }; // 1.3.132.0.36
		public static readonly byte[] SB_OID_EC_SECT409R1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x25 }; // 1.3.132.0.37
		public static readonly byte[] SB_OID_EC_SECT571K1 = new byte[] { 0x2b, 0x81, 0x04, 0x00, 0x26 }; // 1.3.132.0.38
		public static readonly byte[] SB_OID_EC_CURVE25519 = new byte[] { 0x2b, 0x65, 0x6e }; // 1.3.101.110
		public static readonly byte[] SB_OID_EC_GOST_CP_TEST = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x23, 0x00 }; // 1.2.643.2.2.35.0
		public static readonly byte[] SB_OID_EC_GOST_CP_A = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x23, 0x01 }; // 1.2.643.2.2.35.1
		public static readonly byte[] SB_OID_EC_GOST_CP_B = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x23, 0x02 }; // 1.2.643.2.2.35.2
		public static readonly byte[] SB_OID_EC_GOST_CP_C = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x23, 0x03 }; // 1.2.643.2.2.35.3
		public static readonly byte[] SB_OID_EC_GOST_CP_XCHA = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x24, 0x00 }; // 1.2.643.2.2.36.0
		public static readonly byte[] SB_OID_EC_GOST_CP_XCHB = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x24, 0x01 }; // 1.2.643.2.2.36.1
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_TEST = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x20, 0x00 }; // 1.2.643.2.2.32.0
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_A = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x20, 0x02 }; // 1.2.643.2.2.32.2
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_B = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x20, 0x03 }; // 1.2.643.2.2.32.3
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_C = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x20, 0x04 }; // 1.2.643.2.2.32.4
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_D = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x20, 0x05 }; // 1.2.643.2.2.32.5
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_XCHA = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x21, 0x01 }; // 1.2.643.2.2.33.1
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_XCHB = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x21, 0x02 }; // 1.2.643.2.2.33.2
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_XCHC = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x21, 0x03 }; // 1.2.643.2.2.33.3
		public static readonly byte[] SB_OID_GOST_28147_1989_PARAM_CP_A = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x1f, 0x01 }; // 1.2.643.2.2.31.1
		public static readonly byte[] SB_OID_GOST_R3411_1994_PARAM_CP_TEST = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x1e, 0x00 }; // 1.2.643.2.2.30.0
		public static readonly byte[] SB_OID_GOST_R3411_1994_PARAM_CP = new byte[] { 0x2a, 0x85, 0x03, 0x02, 0x02, 0x1e, 0x01 }; // 1.2.643.2.2.30.1
		// The vendor's private field-type OID: its value is not public and is not made up.
		public static readonly byte[] SB_OID_FLD_CUSTOM = new byte[0];
	}
}
