/*
 * Collects the numbers and byte strings the TLS code works with: bit masks, wire versions, record
 * and handshake types, alert, group and signature-scheme ids, and PRF and key-schedule labels. It
 * also holds small helpers over these values. The helpers pair each id with a lowercase name.
 * SignatureSchemeFromName and GroupFromName turn a name into an id and throw MailException when
 * nothing matches. SignatureSchemeName and GroupName go the other way and return a fallback string
 * instead of throwing. SignatureSchemeHashName and GroupKeyBits derive further facts from an id,
 * and the two Concat helpers join byte arrays such as labels and seeds.
 */
using System.Resources;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using IPWorks.KeyChecks;

namespace KerberosClient {
/// <summary>
/// Holds only static members, so every value and label array here is shared by all callers.
/// </summary>
internal class TlsConstants {

	/// <summary>
	/// Each mask covers two adjacent bits and none of them overlap: 12, 48, 192, 768, 3072 and
	/// 12288 in decimal.
	/// </summary>
	public const int CipherMaskLow = 4 | 8;
	public const int MacMaskBits = 16 | 32;
	public const int ExportMaskBits = 64 | 128;
	public const int ProtocolMaskBits = 256 | 512;
	public const int GroupMaskBits = 1024 | 2048;
	public const int KeyShareMaskBits = 4096 | 8192;
	/// <summary>
	/// Union of the export, protocol and group masks: 192 | 768 | 3072 = 4032, which is bits 6
	/// through 11.
	/// </summary>
	public const int SignatureMaskBits = ExportMaskBits | ProtocolMaskBits | GroupMaskBits;
	/// <summary>
	/// Same value as GroupMaskBits, 3072.
	/// </summary>
	public const int GroupMaskAlias = GroupMaskBits;

	public const string InternalKeyName = "Internal";
	public const string InternalThisInstanceName = "InternalThisInstance";

	/// <summary>
	/// These form an internal content numbering, separate from the record-type bytes 20–23 further
	/// down. AlertCloseNotify also serves as the zero case in AlertName.
	/// </summary>
	public const int AlertCloseNotify = 0;
	public const int ContentChangeCipher = 1;
	public const int ContentAlert = 2;
	public const int ContentHandshake = 3;
	public const int ContentApplicationData = 4;
	public const int ContentHeartbeat = 5;

	/// <summary>
	/// Two-byte wire versions, with the major number in the high byte and the minor number in the
	/// low byte, so 0x0303 is 3.3. The DTLS value 0xfefd turns negative when it is stored in
	/// TlsContext's short protocolVersion.
	/// </summary>
	public const int VersionSsl3 = 0x0300;
	public const int VersionTls10 = 0x0301;
	public const int VersionTls11 = 0x0302;
	public const int VersionTls12 = 0x0303;
	public const int VersionTls13 = 0x0304;
	public const int VersionDtls12 = 0xfefd;
	/// <summary>
	/// Evaluates to 0x0301, identical to VersionTls10.
	/// </summary>
	public const int VersionTls10Alias = 0+0x0301;

	public const int HandshakeHelloRequest = 0;
	public const int HandshakeClientHello = 1;
	public const int HandshakeServerHello = 2;

	/// <summary>
	/// HandshakeCertificateType and HandshakeCertificateVerify both evaluate to 48, so one switch
	/// cannot list them as separate cases. HandshakeServerHelloDone evaluates to 32.
	/// </summary>
	public const int HandshakeCertificateType = 16 + 32;

	public const int HandshakeServerKeyExchange = 5;
	public const int HandshakeCertificateRequest = 4;

	public const int HandshakeServerHelloDone = 16 + 16;
	public const int HandshakeCertificateVerify = 16 + 32;

	public const int HandshakeExtensionBase = 512;
	/// <summary>
	/// CompressionNull and CompressionNone are both 0.
	/// </summary>
	public const int CompressionNull = 0;
	public const int CompressionNone = 0;
	public const int CompressionDeflate = 1;
	public const int CompressionLzs = 2;
	/// <summary>
	/// Record content-type bytes. IsTlsRecordType accepts exactly this contiguous range, 20 through
	/// 23.
	/// </summary>
	public const byte RecordChangeCipherSpec = 20;
	public const byte RecordAlert = 21;
	public const byte RecordHandshake = 22;
	public const byte RecordApplicationData = 23;

	public const byte ClientNone = 0;
	public const byte ClientRsa = 1;
	public const byte ClientDheRsa = 2;
	public const byte ClientEcdh = 4;
	public const byte ClientDhe = 3;
	public const byte ClientEcdhe = 5;
	public const byte ClientPsk = 8;
	public const byte ClientHeartbeatType = 24;
	public const int ExtensionEcPointFormats = 254;
	public const int AlertCodeOne = 1;
	public const int AlertCodeTwo = 2;
	public const int AlertCodeThree = 3;
	public const int AlertCodeFour = 4;
	public const int AlertCodeFive = 5;
	public const int AlertCodeSix = 6;
	public const int AlertCodeSeven = 7;
	public const int AlertCodeEight = 8;
	public const int AlertCodeNine = 9;
	public const int AlertCodeTen = 10;
	public const int AlertCodeEleven = 11;
	public const int AlertCodeTwelve = 12;
	public const int AlertCodeThirteen = 13;
	public const int AlertCodeFourteen = 14;
	public const int AlertCodeFifteen = 15;
	public const int AlertCodeSixteen = 16;
	public const int AlertCodeSeventeen = 17;
	public const int AlertCodeEighteen = 18;
	public const int AlertCodeNineteen = 19;
	public const int AlertCodeTwenty = 20;
	public const int AlertCodeTwentyOne = 21;
	public const int AlertCodeTwentyTwo = 22;
	public const int AlertCodeTwentyThree = 23;
	public const int AlertCodeTwentyFour = 24;
	public const int AlertCodeTwentyFive = 25;
	public const int AlertCodeTwentyNine = 29;
	public const int AlertCodeThirty = 30;
	/// <summary>
	/// ExtensionNegotiatedGroupsAlias below has the same value, 0xff01.
	/// </summary>
	public const int ExtensionRenegotiationInfo = 0xff01;
	public const int ExtensionEmptyRenegotiation = 0xff02;

	public const byte KeyUpdateRequestEleven = 11;
	public const byte KeyUpdateRequestTwelve = 12;
	public const byte KeyUpdateRequestThirteen = 13;
	public const byte KeyUpdateRequestFourteen = 14;
	public const byte KeyUpdateRequestFifteen = 15;
	public const byte KeyUpdateRequestSixteen = 16;
	public const byte KeyUpdateRequestTwenty = 20;

	public const int SessionTicketOne = 0x1;
	public const int SessionTicketTwo = 0x2;

	/// <summary>
	/// These SessionTicket-named values are the alert codes that AlertName switches on; for
	/// example, SessionTicketForty (40) gives HANDSHAKE_FAILURE. SessionTicketEightySix (86) has no
	/// case there and falls to the default name.
	/// </summary>
	public const int SessionTicketZero = 0;
	public const int SessionTicketTen = 10;
	public const int SessionTicketTwenty = 20;
	public const int SessionTicketTwentyOne = 21;
	public const int SessionTicketTwentyTwo = 22;
	public const int SessionTicketThirty = 30;
	public const int SessionTicketForty = 40;
	public const int SessionTicketFortyOne = 41;
	public const int SessionTicketFortyTwo = 42;
	public const int SessionTicketFortyThree = 43;
	public const int SessionTicketFortyFour = 44;
	public const int SessionTicketFortyFive = 45;
	public const int SessionTicketFortySix = 46;
	public const int SessionTicketFortySeven = 47;
	public const int SessionTicketFortyEight = 48;
	public const int SessionTicketFortyNine = 49;
	public const int SessionTicketFifty = 50;
	public const int SessionTicketFiftyOne = 51;
	public const int SessionTicketSixty = 60;
	public const int SessionTicketSeventy = 70;
	public const int SessionTicketSeventyOne = 71;
	public const int SessionTicketEighty = 80;
	public const int SessionTicketEightySix = 86;
	public const int SessionTicketNinety = 90;
	public const int SessionTicketOneHundred = 100;
	/// <summary>
	/// Written as offsets from 120 so that 109 through 116 run in order below
	/// SessionTicketOneHundredTwenty; for example, 120 - 11 = 109.
	/// </summary>
	public const int SessionTicketOneHundredNine = 120 - 11;
	public const int SessionTicketOneHundredTen = 120 - 10;
	public const int SessionTicketOneHundredEleven = 120 - 9;
	public const int SessionTicketOneHundredTwelve = 120 - 8;
	public const int SessionTicketOneHundredThirteen = 120 - 7;
	public const int SessionTicketOneHundredFourteen = 120 - 6;
	public const int SessionTicketOneHundredFifteen = 120 - 5;
	public const int SessionTicketOneHundredSixteen = 120 - 4;
	public const int SessionTicketOneHundredTwenty = 120;
	
	public const int CertificateTypeOne =  1; 
	public const int CertificateTypeTwo =  2; 
	public const int CertificateTypeThree =  3; 
	public const int CertificateTypeFour =  4; 
	public const int CertificateTypeFive =  5; 
	public const int CertificateTypeSix =  6; 

	public const int CertificateTypeTwenty = 20; 
	public const int CertificateTypeSixtyFour = 64;  

	public const int PskModeZero = 0;
	public const int PskModeOne = 0x1;

	//TLS 1.3
	public const int SignatureTen = 10; 
	public const int SignatureEleven = 11; 
	public const int SignatureThirteen = 13; 
	public const int SignatureFourteen = 14; 
	public const int SignatureFifteen = 15; 
	public const int SignatureSixteen = 16;
	public const int SignatureNineteen = 19;
	public const int SignatureTwenty = 20; 
	public const int SignatureTwentyThree = 23;
	public const int SignatureThirtyFive = 35; //session ticket
	public const int SignatureFortyOne = 41;
	public const int SignatureFortyTwo = 42;
	public const int SignatureFortyThree = 43; 
	public const int SignatureFortyFour = 44; //cookie
	public const int SignatureFortyFive = 45; //psk modes
	public const int SignatureFortySeven = 47; //certificate authorities
	public const int SignatureFortyEight = 48;
	public const int SignatureFortyNine = 49;
	public const int SignatureFifty = 50;
	public const int SignatureFiftyOne = 51; //key share ext
	/// <summary>
	/// Unlike its neighbours this is 0xff01, equal to ExtensionRenegotiationInfo, so the two
	/// constants cannot be told apart wherever they are compared.
	/// </summary>
	public const int ExtensionNegotiatedGroupsAlias = 0xff01; //renegotiation info
	public const int SignatureFiftySeven = 57;
	/// <summary>
	/// Elliptic-curve group ids. GroupFromName, GroupName and GroupKeyBits all key on them, but
	/// GroupKeyBits knows only the three secp ids 23, 24 and 25.
	/// </summary>
	public const int GroupSecp256r1Id = 23; 
	public const int GroupSecp384r1Id = 24; 
	public const int GroupSecp521r1Id = 25; 
	public const int GroupX25519Id = 29; 
	public const int GroupX448Id = 30; 

	/// <summary>
	/// Lowercase names that GroupFromName matches case-insensitively and GroupName returns exactly
	/// as written.
	/// </summary>
	public const string EcdheSecp256r1Name = "ecdhe_secp256r1";
	public const string EcdheSecp384r1Name = "ecdhe_secp384r1";
	public const string EcdheSecp521r1Name = "ecdhe_secp521r1";
	public const string EcdheX25519Name = "ecdhe_x25519";
	public const string EcdheX448Name = "ecdhe_x448";

	/// <summary>
	/// Finite-field group ids. GroupKeyBits maps each one to the size in its name; for example,
	/// 0x101 gives 3072.
	/// </summary>
	public const int Ffdhe2048Id = 0x100;
	public const int Ffdhe3072Id = 0x101;
	public const int Ffdhe4096Id = 0x102;
	public const int Ffdhe6144Id = 0x103;
	public const int Ffdhe8192Id = 0x104;

	public const string Ffdhe2048Name = "ffdhe_2048";
	public const string Ffdhe3072Name = "ffdhe_3072";
	public const string Ffdhe4096Name = "ffdhe_4096";
	public const string Ffdhe6144Name = "ffdhe_6144";
	public const string Ffdhe8192Name = "ffdhe_8192";

	/// <summary>
	/// The helpers pair these ids with names in order: 0x200 with mlkem_512, 0x201 with mlkem_768
	/// and 0x202 with mlkem_1024.
	/// </summary>
	public const int MlkemSevenTwelveId = 0x200;
	public const int MlkemSevenSixtyEightId = 0x201;
	public const int Mlkem1024Id = 0x202;
	public const string Mlkem512Name = "mlkem_512";
	public const string Mlkem768Name = "mlkem_768";
	public const string Mlkem1024Name = "mlkem_1024";

	/// <summary>
	/// Hybrid group ids. They have names in GroupFromName and GroupName, but GroupKeyBits throws
	/// for them.
	/// </summary>
	public const int X25519Mlkem768Id = 0x11ec;
	public const int Secp256r1Mlkem768Id = 0x11eb;
	public const int Secp384r1Mlkem1024Id = 0x11ed;
	public const string X25519Mlkem768Name = "x25519_mlkem_768";
	public const string Secp256r1Mlkem768Name = "secp256r1_mlkem_768";
	public const string Secp384r1Mlkem1024Name = "secp384r1_mlkem_1024";

	public const int SchemeZero = 0;
	public const int SchemeOne = 1;
	/// <summary>
	/// Signature-scheme ids, with the hash in the high byte and the algorithm in the low byte.
	/// SignatureSchemeHashName maps the high bytes 04, 05 and 06 to SHA256, SHA384 and SHA512.
	/// </summary>
	public const int RsaPkcs1Sha256Id = 0x0401;
	public const int RsaPkcs1Sha384Id = 0x0501;
	public const int RsaPkcs1Sha512Id = 0x0601;
		
	public const string RsaPkcs1Sha256Name = "rsa_pkcs1_sha256";
	public const string RsaPkcs1Sha384Name = "rsa_pkcs1_sha384";
	public const string RsaPkcs1Sha512Name = "rsa_pkcs1_sha512";

	public const int EcdsaSecp256r1Sha256Id = 0x0403;
	public const int EcdsaSecp384r1Sha384Id = 0x0503;
	public const int EcdsaSecp521r1Sha512Id = 0x0603;
		
	public const string EcdsaSecp256r1Sha256Name = "ecdsa_secp256r1_sha256";
	public const string EcdsaSecp384r1Sha384Name = "ecdsa_secp384r1_sha384";
	public const string EcdsaSecp521r1Sha512Name = "ecdsa_secp521r1_sha512";
		
	/// <summary>
	/// RSA-PSS ids; under TLS 1.3, TlsContext.IsRsaPssScheme recognises exactly these three.
	/// </summary>
	public const int RsaPssSha256Id = 0x0804;
	public const int RsaPssSha384Id = 0x0805;
	public const int RsaPssSha512Id = 0x0806;

	/// <summary>
	/// 0x0809 through 0x080b have no names in the name helpers. SignatureSchemeHashName groups them
	/// with the PSS ids, giving SHA256, SHA384 and SHA512 in that order.
	/// </summary>
	public const int SignatureEd25519Id = 0x0809;
	public const int SignatureEd448Id = 0x080a;
	public const int SignatureEd448AltId = 0x080b;

	public const string RsaPssSha256Name = "rsa_pss_sha256";
	public const string RsaPssSha384Name = "rsa_pss_sha384";
	public const string RsaPssSha512Name = "rsa_pss_sha512";

	/// <summary>
	/// The name helpers use these two, not the Id constants above, for ed25519 and ed448.
	/// SignatureSchemeHashName gives both an empty hash name.
	/// </summary>
	public const int SignatureEd25519Alt = 0x0807; //ed25519
	public const int SignatureEd448Alt = 0x0808; //ed448
	public const string Ed25519Name = "ed25519";
	public const string Ed448Name = "ed448";

	/// <summary>
	/// Only SignatureSchemeHashName knows these two ids and maps both to SHA1. Neither name helper
	/// handles them.
	/// </summary>
	public const int SignatureSha1Id = 0x0201;
	public const int SignatureSha1AltId = 0x0203;

	public const int CurveZero = 0;
	public const int CurveOne  = 1;

	/// <summary>
	/// Same value as CurveZero.
	/// </summary>
	public const int CurveDefault = 0; 

	/// <summary>
	/// Joins first, then second. When either input is empty, the other array itself is returned
	/// instead of a new one, so the result can share storage with an input; for example, an empty
	/// prefix with seed s returns s. A null argument fails when .Length is read.
	/// </summary>
	internal static byte[] ConcatTwoArrays(byte[] first, byte[] second)
	{
		// Testing second first means that two empty inputs return first.
		if (second.Length == 0)
			return first;

		if (first.Length == 0)
			return second;

		byte[] result = new byte[first.Length + second.Length];
		ArrayHelper.Copy( first, 0, result, 0, first.Length);
		ArrayHelper.Copy( second, 0, result, first.Length, second.Length);
		return result;
	}

	/// <summary>
	/// Always allocates a new array, because there is no empty-input shortcut as in
	/// ConcatTwoArrays. Third lands at offset first.Length + second.Length; for lengths 2, 3 and 4
	/// the result has 9 bytes and third starts at index 5.
	/// </summary>
	internal static byte[] ConcatThreeArrays(byte[] first, byte[] second, byte[] third)
	{
		byte[] result = new byte[first.Length+
		    second.Length+third.Length];
		ArrayHelper.Copy( first, 0, result, 0,first.Length);
		ArrayHelper.Copy( second, 0, result, first.Length,second.Length);
		ArrayHelper.Copy( third, 0, result, first.Length + second.Length,third.Length);
		return result;
	}

	/// <summary>
	/// Maps an alert code to an upper-case name for messages. The case labels are SessionTicket
	/// constants whose values are the codes, and code 0 matches through AlertCloseNotify. Any
	/// unlisted code, such as 86, gets the default string, so this method never throws.
	/// </summary>
	internal static string AlertName( int alert)
	{
		string name;
		switch( alert )
		{
			case AlertCloseNotify: name = "CLOSE_NOTIFY"; break;
			case SessionTicketTen: name = "UNEXPECTED_MESSAGE"; break;
			case SessionTicketTwenty: name = "BAD_RECORD_MAC"; break;
			case SessionTicketTwentyOne: name = "DECRYPTION_FAILED"; break;
			case SessionTicketTwentyTwo: name = "RECORD_OVERFLOW"; break;
			case SessionTicketThirty: name = "DECOMPRESSION_FAILURE"; break;
			case SessionTicketForty: name = "HANDSHAKE_FAILURE"; break;
			case SessionTicketFortyOne: name = "NO_CERTIFICATE_RESERVED"; break;
			case SessionTicketFortyTwo: name = "BAD_CERTIFICATE"; break;
			case SessionTicketFortyThree: name = "UNSUPPORTED_CERTIFICATE"; break;
			case SessionTicketFortyFour: name = "CERTIFICATE_REVOKED"; break;
			case SessionTicketFortyFive: name = "CERTIFICATE_EXPIRED"; break;
			case SessionTicketFortySix: name = "CERTIFICATE_UNKNOWN"; break;
			case SessionTicketFortySeven: name = "ILLEGAL_PARAMETER"; break;
			case SessionTicketFortyEight: name = "UNKNOWN_CA"; break;
			case SessionTicketFortyNine: name = "ACCESS_DENIED"; break;
			case SessionTicketFifty: name = "DECODE_ERROR"; break;
			case SessionTicketFiftyOne: name = "DECRYPT_ERROR"; break;
			case SessionTicketSixty: name = "EXPORT_RESTRICTION_RESERVED"; break;
			case SessionTicketSeventy: name = "PROTOCOL_VERSION"; break;
			case SessionTicketSeventyOne: name = "INSUFFICIENT_SECURITY"; break;
			case SessionTicketEighty: name = "INTERNAL_ERROR"; break;
			case SessionTicketNinety: name = "USER_CANCELED"; break;
			case SessionTicketOneHundred: name = "NO_RENEGOTIATION"; break;
			case SessionTicketOneHundredNine: name = "MISSING_EXTENSION"; break;
			case SessionTicketOneHundredTen: name = "UNSUPPORTED_EXTENSION"; break;
			case SessionTicketOneHundredEleven: name = "CERTIFICATE_UNOBTAINABLE_RESERVED"; break;
			case SessionTicketOneHundredTwelve: name = "UNRECOGNIZED NAME"; break;
			case SessionTicketOneHundredThirteen: name = "BAD_CERTIFICATE_STATUS_RESPONSE"; break;
			case SessionTicketOneHundredFourteen: name = "BAD_CERTIFICATE_HASH_VALUE_RESERVED"; break;
			case SessionTicketOneHundredFifteen: name = "UNKNOWN_PSK_IDENTITY"; break;
			case SessionTicketOneHundredSixteen: name = "CERTIFICATE_REQUIRED"; break;
			case SessionTicketOneHundredTwenty:
				name = "NO_APPLICATION_PROTOCOL"; break;
			default:
				name = "UNKOWN_ALERT"; break;
		}
		return name;
	}

	/// <summary>
	/// Returns true for 20 through 23 inclusive. 24, the value of ClientHeartbeatType, returns
	/// false, as does any value outside the range.
	/// </summary>
	internal static bool IsTlsRecordType( byte recordType )
	{
		if (recordType >= RecordChangeCipherSpec && recordType <= RecordApplicationData)
			return true;
		return false;
	}
	
	/// <summary>
	/// Compares the name against eleven constants through TextUtil.EqualsIgnoreCase and returns the
	/// first match; ed25519 and ed448 yield 0x0807 and 0x0808. A name that matches none of them
	/// throws MailException.
	/// </summary>
	internal static int SignatureSchemeFromName(string name)
	{
		if (TextUtil.EqualsIgnoreCase(name,RsaPkcs1Sha256Name))
			return RsaPkcs1Sha256Id;
		
		if (TextUtil.EqualsIgnoreCase(name,RsaPkcs1Sha384Name))
			return RsaPkcs1Sha384Id;
		
		if (TextUtil.EqualsIgnoreCase(name,RsaPkcs1Sha512Name))
			return RsaPkcs1Sha512Id;
		
		if (TextUtil.EqualsIgnoreCase(name,EcdsaSecp256r1Sha256Name))
			return EcdsaSecp256r1Sha256Id;
		
		if (TextUtil.EqualsIgnoreCase(name,EcdsaSecp384r1Sha384Name))
			return EcdsaSecp384r1Sha384Id;
		
		if (TextUtil.EqualsIgnoreCase(name,EcdsaSecp521r1Sha512Name))
			return EcdsaSecp521r1Sha512Id;
		
		if (TextUtil.EqualsIgnoreCase(name,RsaPssSha256Name))
			return RsaPssSha256Id;
		
		if (TextUtil.EqualsIgnoreCase(name,RsaPssSha384Name))
			return RsaPssSha384Id;
		
		if (TextUtil.EqualsIgnoreCase(name,RsaPssSha512Name))
			return RsaPssSha512Id;
			
		if (TextUtil.EqualsIgnoreCase(name,Ed25519Name))
			return SignatureEd25519Alt;
		
		if (TextUtil.EqualsIgnoreCase(name,Ed448Name))
			return SignatureEd448Alt;
	
		throw new MailException("Not supported signature scheme:"+name);
	}


	/// <summary>
	/// Reverse of SignatureSchemeFromName for its eleven ids, returning the lowercase constant;
	/// "RSA_PSS_SHA256" therefore round-trips to "rsa_pss_sha256". Any other id comes back as
	/// decimal text instead of throwing; for example, 0x0809 gives "2057".
	/// </summary>
	internal static string SignatureSchemeName(int scheme)
	{
		if (scheme == RsaPkcs1Sha256Id)
			return RsaPkcs1Sha256Name;
		
		if (scheme == RsaPkcs1Sha384Id)
			return RsaPkcs1Sha384Name;
		
		if (scheme == RsaPkcs1Sha512Id)
			return RsaPkcs1Sha512Name;
		
		if (scheme == EcdsaSecp256r1Sha256Id)
			return EcdsaSecp256r1Sha256Name;
		
		if (scheme == EcdsaSecp384r1Sha384Id)
			return EcdsaSecp384r1Sha384Name;
		
		if (scheme == EcdsaSecp521r1Sha512Id)
			return EcdsaSecp521r1Sha512Name;
		
		if (scheme == RsaPssSha256Id)
			return RsaPssSha256Name;
		
		if (scheme == RsaPssSha384Id)
			return RsaPssSha384Name;
		
		if (scheme == RsaPssSha512Id)
			return RsaPssSha512Name;
		
		if (scheme == SignatureEd25519Alt)
			return Ed25519Name;
		
		if (scheme == SignatureEd448Alt)
			return Ed448Name;
		
		return scheme.ToString();
	}

	/// <summary>
	/// Gives the hash name for a scheme. Callers see three outcomes: a hash name, an empty string
	/// for 0x0807 and 0x0808, or MailException for an id with no case. The initial empty string is
	/// overwritten by every case or skipped by the throw.
	/// </summary>
	internal static string SignatureSchemeHashName(int scheme)
	{
		string hashName = "";
		switch(scheme)
		{
			case RsaPkcs1Sha256Id:
				hashName = "SHA256";
				break;
			case RsaPkcs1Sha384Id:
				hashName = "SHA384";
				break;
			case RsaPkcs1Sha512Id:
				hashName = "SHA512";
				break;
			case EcdsaSecp256r1Sha256Id:
				hashName = "SHA256";
				break;
			case EcdsaSecp384r1Sha384Id:
				hashName = "SHA384";
				break;
			case EcdsaSecp521r1Sha512Id:
				hashName = "SHA512";
				break;
			// Each PSS id shares a case with one of 0x0809, 0x080a and 0x080b.
			case RsaPssSha256Id:
			case SignatureEd25519Id: //256
				hashName = "SHA256";
				break;
			case RsaPssSha384Id:
			case SignatureEd448Id: //384
				hashName = "SHA384";
				break;
			case RsaPssSha512Id:
			case SignatureEd448AltId: //512
				hashName = "SHA512";
				break;
			case SignatureEd25519Alt:
			case SignatureEd448Alt:
				hashName = "";
				break;
			case SignatureSha1Id:
				hashName = "SHA1";
				break;
			case SignatureSha1AltId:
				hashName = "SHA1";
				break;
			default:
				throw new MailException("Unknown signature scheme:"+scheme.ToString());
		}
		return hashName;
	}
	
	/// <summary>
	/// Case-insensitive lookup over sixteen group names: five ffdhe, five ecdhe, three mlkem and
	/// three hybrids. It throws MailException when none match; for example, "FFDHE_3072" returns
	/// 0x101.
	/// </summary>
	internal static int GroupFromName(string name)
	{
		if(TextUtil.EqualsIgnoreCase(name,Ffdhe2048Name))
			return Ffdhe2048Id;
		
		if(TextUtil.EqualsIgnoreCase(name,Ffdhe3072Name))
			return Ffdhe3072Id;
		
		if(TextUtil.EqualsIgnoreCase(name,Ffdhe4096Name))
			return Ffdhe4096Id;
		
		if(TextUtil.EqualsIgnoreCase(name,Ffdhe6144Name))
			return Ffdhe6144Id;
		
		if(TextUtil.EqualsIgnoreCase(name,Ffdhe8192Name))
			return Ffdhe8192Id;
		
		if(TextUtil.EqualsIgnoreCase(name,EcdheSecp256r1Name))
			return GroupSecp256r1Id;
		
		if(TextUtil.EqualsIgnoreCase(name,EcdheSecp384r1Name))
			return GroupSecp384r1Id;

		if(TextUtil.EqualsIgnoreCase(name,EcdheSecp521r1Name))
			return GroupSecp521r1Id;

		if(TextUtil.EqualsIgnoreCase(name,EcdheX25519Name))
			return GroupX25519Id;

		if(TextUtil.EqualsIgnoreCase(name,EcdheX448Name))
			return GroupX448Id;
		
		if(TextUtil.EqualsIgnoreCase(name,Mlkem512Name))
			return MlkemSevenTwelveId;
		
		if(TextUtil.EqualsIgnoreCase(name,Mlkem768Name))
			return MlkemSevenSixtyEightId;
		
		if(TextUtil.EqualsIgnoreCase(name,Mlkem1024Name))
			return Mlkem1024Id;		

		if (TextUtil.EqualsIgnoreCase(name, X25519Mlkem768Name))
			return X25519Mlkem768Id;

		if (TextUtil.EqualsIgnoreCase(name, Secp256r1Mlkem768Name))
			return Secp256r1Mlkem768Id;

		if (TextUtil.EqualsIgnoreCase(name, Secp384r1Mlkem1024Name))
			return Secp384r1Mlkem1024Id;


		throw new MailException("Not supported group:"+name);
		
	}
	
	/// <summary>
	/// Reverse lookup over the same sixteen ids. An unknown id is not an error here and returns
	/// descriptive text; for example, 99 gives "Unknown group name for id: 99".
	/// </summary>
	internal static string GroupName(int group)
	{
		if(group == Ffdhe2048Id)
			return Ffdhe2048Name;
		
		if(group == Ffdhe3072Id)
			return Ffdhe3072Name;
		
		if(group == Ffdhe4096Id)
			return Ffdhe4096Name;
		
		if(group == Ffdhe6144Id)
			return Ffdhe6144Name;
		
		if(group == Ffdhe8192Id)
			return Ffdhe8192Name;
		
		if(group == GroupSecp256r1Id)
			return EcdheSecp256r1Name;
		
		if(group == GroupSecp384r1Id)
			return EcdheSecp384r1Name;
		
		if(group == GroupSecp521r1Id)
			return EcdheSecp521r1Name;

		if (group == GroupX25519Id)
			return EcdheX25519Name;

		if (group == GroupX448Id)
			return EcdheX448Name;
		
		if(group == MlkemSevenTwelveId)
			return Mlkem512Name;
		
		if(group == MlkemSevenSixtyEightId)
			return Mlkem768Name;
		
		if(group == Mlkem1024Id)
			return Mlkem1024Name;

		if (group == X25519Mlkem768Id)
			return X25519Mlkem768Name;

		if (group == Secp256r1Mlkem768Id)
			return Secp256r1Mlkem768Name;

		if (group == Secp384r1Mlkem1024Id)
			return Secp384r1Mlkem1024Name;

		return "Unknown group name for id: "+group.ToString();
	}

	/// <summary>
	/// Key sizes exist only for the ffdhe and secp groups: 0x100 to 0x104 give 2048 through 8192,
	/// and 23, 24 and 25 give 256, 384 and 521. X25519, X448, ML-KEM and hybrid ids throw
	/// MailException.
	/// </summary>
	internal static int GroupKeyBits( int group )
	{
		if (group == Ffdhe2048Id)
			return 2048;

		if (group == Ffdhe3072Id)
			return 3072;

		if (group == Ffdhe4096Id)
			return 4096;

		if (group == Ffdhe6144Id)
			return 6144;

		if (group == Ffdhe8192Id)
			return 8192;

		if (group == GroupSecp256r1Id)
			return 256;

		if (group == GroupSecp384r1Id)
			return 384;

		if (group == GroupSecp521r1Id)
			return 521;

		throw new MailException("Not supported gid:" + group.ToString());
	}

	/// <summary>
	/// Built with TextUtil.ToBytes rather than ToAsciiBytes, unlike the labels below.
	/// </summary>
	public static byte[] WildcardLabel = TextUtil.ToBytes("*");

	/// <summary>
	/// PRF labels encoded once when the type initializes. Each field is a single static array
	/// handed out by reference to every caller.
	/// </summary>
	public static byte[] MasterSecretLabel = TextUtil.ToAsciiBytes("master secret");
	public static byte[] ExtendedMasterSecretLabel = TextUtil.ToAsciiBytes("extended master secret");
	public static byte[] ClientFinishedLabel = TextUtil.ToAsciiBytes("client finished");
	public static byte[] ServerFinishedLabel = TextUtil.ToAsciiBytes("server finished");
	public static byte[] KeyExpansionLabel = TextUtil.ToAsciiBytes("key expansion");
	public static byte[] ClientWriteKeyLabel = TextUtil.ToAsciiBytes("client write key");
	public static byte[] ServerWriteKeyLabel = TextUtil.ToAsciiBytes("server write key");
	public static byte[] IvBlockLabel = TextUtil.ToAsciiBytes("IV block");
	/// <summary>
	/// Four-byte sender codes that TlsContext.GetFinishedLabel returns for SSL 3.0 instead of the
	/// finished labels.
	/// </summary>
	public static byte[] ClientSenderLabel = TextUtil.ToAsciiBytes("CLNT");
	public static byte[] ServerSenderLabel = TextUtil.ToAsciiBytes("SRVR");

	/// <summary>
	/// Stored as uint because 0x800B0101 and 0x800B0109 exceed int.MaxValue.
	/// </summary>
	public static uint SspiErrorNone = 0x000000;
	public static uint SspiErrorInternal = 0x800B0101;
	public static uint SspiErrorIllegalMessage = 0x800B0109;

	/// <summary>
	/// TLS 1.3 key-schedule labels in ASCII. TlsContext.ComputeCertVerifyHash uses the two
	/// CertificateVerify labels.
	/// </summary>
	public static byte[] ExternalPskBinderLabel = TextUtil.ToAsciiBytes( "external psk binder key");
	public static byte[] ResumptionPskBinderLabel = TextUtil.ToAsciiBytes("resumption psk binder key");
	public static byte[] ClientEarlyTrafficLabel = TextUtil.ToAsciiBytes("client early traffic secret");
	public static byte[] EarlyExporterLabel = TextUtil.ToAsciiBytes("early exporter master secret");
	public static byte[] ExporterMasterLabel = TextUtil.ToAsciiBytes("exporter master secret");
	public static byte[] ResumptionMasterLabel =  TextUtil.ToAsciiBytes("resumption master secret");
	public static byte[] FinishedLabel = TextUtil.ToAsciiBytes("finished");
	public static byte[] ServerCertificateVerifyLabel = TextUtil.ToAsciiBytes("TLS 1.3, server CertificateVerify");
	public static byte[] ClientCertificateVerifyLabel = TextUtil.ToAsciiBytes("TLS 1.3, client CertificateVerify");
	public static byte[] ClientHandshakeTrafficLabel = TextUtil.ToAsciiBytes("c hs traffic");
	public static byte[] ServerHandshakeTrafficLabel = TextUtil.ToAsciiBytes("s hs traffic");
	public static byte[] ClientApplicationTrafficLabel = TextUtil.ToAsciiBytes("c ap traffic");
	public static byte[] ServerApplicationTrafficLabel = TextUtil.ToAsciiBytes("s ap traffic");
	public static byte[] ClientEarlyTrafficShortLabel = TextUtil.ToAsciiBytes("c e traffic");
	public static byte[] DerivedLabel = TextUtil.ToAsciiBytes("derived"); 
	public static byte[] ResumptionLabel = TextUtil.ToAsciiBytes("resumption");
	public static byte[] ResBinderLabel = TextUtil.ToAsciiBytes("res binder");
	public static byte[] ResMasterLabel = TextUtil.ToAsciiBytes("res master");
	/// <summary>
	/// Six bytes long, including the trailing space.
	/// </summary>
	public static byte[] Tls13Prefix = TextUtil.ToAsciiBytes("tls13 ");
	/// <summary>
	/// Eight-byte markers that differ only in their final byte, 1 versus 0.
	/// </summary>
	public static byte[] Tls12DowngradeMarker = new byte []{68,79,87,78,71,82,68,1};//tls 1.1, 1.2
	public static byte[] Tls11DowngradeMarker= new byte [] {68,79,87,78,71,82,68,0}; //tls 1.3

	/// <summary>
	/// A fixed 32-byte table held as a shared static array.
	/// </summary>
	public static byte[] HelloRetryRequestRandom = new byte[]{0xCF,0x21,0xAD,0x74,
		0xE5,0x9A,0x61,0x11,0xBE,0x1D,0x8C,0x02,0x1E,0x65,0xB8,
		0x91,0xC2,0xA2,0x11,0x16,0x7A,0xBB,0x8C,0x5E,0x07,0x9E,
		0x09,0xE2,0xC8,0xA8,0x33,0x9C};

}
}
