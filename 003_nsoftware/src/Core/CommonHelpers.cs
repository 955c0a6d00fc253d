/*
 * Holds shared constants and static helpers: converters between integer codes and enum values,
 * bit-flag remappers, text formatters for mail addresses, headers and errors, and one-time
 * initializers. InitSecurityHandlers and InitMimeSupport test their flag before and again after
 * taking the global lock, so their setup runs once. RegisterAllErrors uses a flag but takes no
 * lock. DotDecimalCulture stays null until InitDotDecimalCulture runs, so that call must come
 * before any use of the field. Most helpers depend only on their arguments, while
 * CheckKeyPassphrase, SetExtensionIncluded and SetupVirtualTSPClient change the objects passed to
 * them.
 */
using System;
using System.IO;
using System.Globalization;

namespace Core
{
	public static class CommonHelpers
	{
		/// <summary>
		/// Four aliases for UpgradeAction members, so callers can use these names in place of the
		/// enum members.
		/// </summary>
		public const UpgradeAction UpgradeLevel = UpgradeAction.cuaUpgrade, ArchiveBaselineLevel = UpgradeAction.cuaArchiveBaseline, ArchiveExtendedLevel = UpgradeAction.cuaArchiveExtended, TimestampLevel = UpgradeAction.cuaTimestamp;
		/// <summary>
		/// Null until InitDotDecimalCulture assigns a writable clone of the invariant culture whose
		/// decimal separator is '.'.
		/// </summary>
		internal static CultureInfo DotDecimalCulture;
		public const int BufferSizeLarge = 16384;
		public const int BufferSizeSmall = 10240;
		public const int MaxUInt16Value = 0xFFFF;
		/// <summary>
		/// Equals 1 | 2 | 4 | 8 | 16, the union of the five lowest flag bits.
		/// </summary>
		public const short AllFlagsMask = 31;
		public const int FlagBit1 = 1, FlagBit2 = 2, FlagBit4 = 4, FlagBit8 = 8, FlagBit16 = 16, FlagBit32 = 32, FlagBit64 = 64, FlagBit128 = 128, FlagBit256 = 256, FlagBit512 = 512, FlagBit1024 = 1024;
		/// <summary>
		/// FetchItemsFormat's {0} takes a body section. For example, HeaderFieldsFormat filled with
		/// SummaryHeaderFields and then placed in it gives "... BODY.PEEK[HEADER.FIELDS (FROM TO
		/// DATE SUBJECT X-PRIORITY)]". In IMAP, BODY.PEEK fetches the section without setting the
		/// \Seen flag.
		/// </summary>
		public const string FetchItemsFormat = "UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", HeaderSectionName = "HEADER", HeaderFieldsFormat = "HEADER.FIELDS ({0})", SummaryHeaderFields = "FROM TO DATE SUBJECT X-PRIORITY", HiddenText = "[hidden]";
		/// <summary>
		/// Comma-separated SASL mechanism names, with the SCRAM variants first. This list and those
		/// on the lines for ScramMethodsApop and ScramMethodsLogin differ only in their trailing
		/// mechanisms.
		/// </summary>
		public const string ScramMethodsStrong = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,AUTH-LOGIN,PLAIN,LOGIN";
		public const int OptionModeA = 1, OptionModeB = 2, OptionBit1 = 1, OptionBit2 = 2, OptionBit4 = 4, OptionBit8 = 8, OptionBit16 = 16, OptionBit32 = 32, OptionBit64 = 64, OptionBit128 = 128, OptionBit256 = 256, OptionBit512 = 512, OptionBit1024 = 1024, OptionBit2048 = 2048, OptionBit4096 = 4096, OptionBit8192 = 8192, OptionBit16384 = 16384, OptionBit32768 = 32768, ModeZero = 0, ModeOneAlt = 1, ModeTwoAlt = 2;
		public const int SB_OUTPUT_INTENT_GTS_PDFA1_RGB = 1, SB_OUTPUT_INTENT_GTS_PDFX_RGB = 2;
		public const string FreeTsaUrl = "https://freetsa.org/tsr", PadesRbV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der", PadesRbV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der", PadesRtV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der", PadesRtV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der", PadesRcV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_0.der", PadesRcV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der", PadesRcV12Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der", PadesRaV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_0.der", PadesRaV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der", PadesRaV12Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der";
		public const string RootFingerprint01 = "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58", RootFingerprint02 = "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8", RootFingerprint03 = "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8", RootFingerprint04 = "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F", RootFingerprint05 = "B3D8A9EF6B475A8CD62F07B3EDB8B0BD974DD15A165EEB197BD987D7591E0FEE", RootFingerprint06 = "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C", RootFingerprint07 = "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D", RootFingerprint08 = "6D1DD552117D1DE402F515F9F77EF9D30B2162995F93A2290C134C9C24387BDF", RootFingerprint09 = "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6", RootFingerprint10 = "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C", DigestNameSha256 = "SHA256", PolicyOidBase = "2.16.76.1.7.1.11.1", PolicyOidBaseSub = "2.16.76.1.7.1.11.1.1", PolicyOidSetB = "2.16.76.1.7.1.12.1", PolicyOidSetBSub = "2.16.76.1.7.1.12.1.1", PolicyOidSetC = "2.16.76.1.7.1.13.1", PolicyOidSetCSub1 = "2.16.76.1.7.1.13.1.1", PolicyOidSetCSub2 = "2.16.76.1.7.1.13.1.2", PolicyOidSetD = "2.16.76.1.7.1.14.1", PolicyOidSetDSub1 = "2.16.76.1.7.1.14.1.1", PolicyOidSetDSub2 = "2.16.76.1.7.1.14.1.2", ArchiveFileName = "files.tar";
		public const int ExtraFlag1 = 1, ExtraFlag2 = 2, ExtraFlag4 = 4, ExtraFlag8 = 8, ExtraFlag16 = 16, ExtraFlag32 = 32, ExtraFlagHigh = 0x100000;
		public const string DigestNameSha256Alt = "SHA256";
		public const string ScramMethodsApop = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,APOP,PLAIN,USER";
		public const string HiddenPlaceholder = "[hidden]";
		public const int ListFlag1 = 1, ListFlag2 = 2, ListFlag4 = 4, ListFlag8 = 8, ListFlag16 = 16, ListFlag32 = 32, ListFlag64 = 64, ListFlag128 = 128, ListFlag256 = 256;
		public const int MethodNone = 0, MethodOne = 1, MethodTwo = 2;
		public const string ScramMethodsLogin = "SCRAM-SHA-256,SCRAM-SHA-1,DIGEST-MD5,CRAM-MD5,LOGIN,PLAIN", HiddenMarkerAlt = "[hidden]";
		public const string StatusDelay = "DELAY", StatusFailure = "FAILURE", StatusSuccess = "SUCCESS";
		public const int ReplyFlag1 = 1, ReplyFlag2 = 2, ReplyFlag4 = 4, ReplyFlag8 = 8, ReplyFlag16 = 16, ReplyFlag32 = 32, ReplyFlag64 = 64, ReplyFlag128 = 128, ReplyFlag256 = 256;
		public const int ResultNone = 0, ResultOne = 1, ResultTwo = 2, ResultNoneAlt = 0, ResultOneAlt = 1, ResultNoneB = 0, ResultOneB = 1, ResultTwoB = 2, ResultThreeB = 3;
		public const int SB_ASN1_TAG_COUNT = 50;
		public const bool FlagTrueA = true, FlagTrueB = true;
		public const string PaXmlRbV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml", PaXmlRbV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml", PaXmlRtV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml", PaXmlRtV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml", PaXmlRvV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml", PaXmlRvV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml", PaXmlRcV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml", PaXmlRcV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml", PaXmlRaV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml", PaXmlRaV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml";
		public const string PolicyDigest01 = "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb", PolicyDigest02 = "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9", PolicyDigest03 = "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc";
		public const string PolicyDigest04 = "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424", PolicyDigest05 = "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625", PolicyDigest06 = "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402";
		public const string PolicyDigest07 = "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e", PolicyDigest08 = "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21", PolicyDigest09 = "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17";
		public const string PolicyDigest10 = "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0";
		/// <summary>
		/// Dotted-decimal strings. Because they contain a dot, ParseOid would send them to StrToOID
		/// and not to the raw byte conversion.
		/// </summary>
		public const string SignerOid01 = "2.16.76.1.7.1.6.2.3", SignerOid02 = "2.16.76.1.7.1.6.2.4", SignerOid03 = "2.16.76.1.7.1.7.2.3", SignerOid04 = "2.16.76.1.7.1.7.2.4", SignerOid05 = "2.16.76.1.7.1.8.2.3", SignerOid06 = "2.16.76.1.7.1.8.2.4", SignerOid07 = "2.16.76.1.7.1.9.2.3", SignerOid08 = "2.16.76.1.7.1.9.2.4", SignerOid09 = "2.16.76.1.7.1.10.2.3", SignerOid10 = "2.16.76.1.7.1.10.2.4";
		public const string SB_XML_AUTO_PREFIX = "#auto";
		public const int SB_XML_FORMATTING_START_FROM_ROOT = -2, SB_XML_FORMATTING_START_FROM_NODE = -1;
		/// <summary>
		/// Guards for the one-time initializers. Each starts false and is set to true by its
		/// initializer.
		/// </summary>
		internal static bool MimeInitialized = false, HandlersRegistered = false;
		internal static string DefaultEmptyValue = "", EmptyValueAlt = "";
		internal static bool ErrorsRegistered = false;

		/// <summary>
		/// Indexed by tag number, as the inline comments show. It has 50 entries, matching
		/// SB_ASN1_TAG_COUNT, and numbers without a name hold "". A caller must keep the index
		/// below 50 or the array access throws.
		/// </summary>
		internal static readonly string[] SB_ASN1_TAG_NAMES = new string[] { "", "BOOLEAN", // 1
			"INTEGER", // 2
			"BIT STRING", // 3
			"OCTET STRING", // 4
			"NULL", // 5
			"OBJECT IDENTIFIER", // 6
			"", "", "REAL", // 9
			"ENUMERATED", // 10
			"", "UTF8String", // 12
			"", "", "", "", "", "NumericString", // 18
			"PrintableString", // 19
			"T61String", // 20
			"VideotexString", // 21
			"IA5String", // 22
			"UTCTime", // 23
			"GeneralizedTime", // 24
			"GraphicString", // 25
			"VisibleString", // 26
			"GeneralString", // 27
			"UniversalString", // 28
			"", "BMPString", // 30
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "SEQUENCE", // 48
			"SET" // 49
		};

		/// <summary>
		/// Maps 1 to acsIndividual and 2 to acsCommercial. Every other value, including 0 and
		/// negatives, becomes acsUnknown.
		/// </summary>
		internal static SBAuthenticode.TSBAuthenticodeStatementType GetAuthenticodeStatementType(int Value)
		{
			SBAuthenticode.TSBAuthenticodeStatementType result = default(SBAuthenticode.TSBAuthenticodeStatementType);
			int kind = Value;
			switch (kind)
			{
				case 1:
					result = SBAuthenticode.TSBAuthenticodeStatementType.acsIndividual;
					break;
				case 2:
					result = SBAuthenticode.TSBAuthenticodeStatementType.acsCommercial;
					break;
				default:
					result = SBAuthenticode.TSBAuthenticodeStatementType.acsUnknown;
					break;
			}
			return result;

		}
		/// <summary>
		/// Only 1 maps to actLegacy. Every other value, 0 included, yields actTrusted.
		/// </summary>
		internal static SBAuthenticode.TSBAuthenticodeTimestampType GetAutheticodeTimestampType(int Value)
		{
			SBAuthenticode.TSBAuthenticodeTimestampType result = default(SBAuthenticode.TSBAuthenticodeTimestampType);
			if (Value == 1)
				result = SBAuthenticode.TSBAuthenticodeTimestampType.actLegacy;
			else
				result = SBAuthenticode.TSBAuthenticodeTimestampType.actTrusted;
			return result;

		}
		/// <summary>
		/// Switches on the enum's underlying integer. Values 1→0, 2→2, 3→4, 4→3 and 5→2 are mapped,
		/// and any other value (0 as well) gives 1. Both 2 and 5 produce 2, so the result cannot
		/// tell those two apart.
		/// </summary>
		internal static int ValidityToValidationResult(SBAuthenticode.TSBAuthenticodeValidity Value)
		{
			int result = 0;
			SBAuthenticode.TSBAuthenticodeValidity validity = Value;
			switch ((int)validity)
			{
				case 1:
					result = 0;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 4;
					break;
				case 4:
					result = 3;
					break;
				case 5:
					result = 2;
					break;
				default:
					result = 1;
					break;
			}
			return result;

		}
		/// <summary>
		/// Inverse direction of GetAutheticodeTimestampType: actLegacy gives 1, actTrusted gives 2
		/// and anything else gives 0.
		/// </summary>
		internal static int AuthenticodeTimestampTypeToInt(SBAuthenticode.TSBAuthenticodeTimestampType Value)
		{
			int result = 0;
			SBAuthenticode.TSBAuthenticodeTimestampType timestampType = Value;
			switch (timestampType)
			{
				case SBAuthenticode.TSBAuthenticodeTimestampType.actLegacy:
					result = 1;
					break;
				case SBAuthenticode.TSBAuthenticodeTimestampType.actTrusted:
					result = 2;
					break;
				default:
					result = 0;
					break;
			}
			return result;

		}
		/// <summary>
		/// A value without any '.' is turned into bytes by StringToBytes. A dotted value such as
		/// "2.16.76.1.7.1.6.2.3" is encoded by StrToOID.
		/// </summary>
		internal static byte[] ParseOid(string value) { byte[] result = null; if (ValueUtilities.IndexOfOrdinal(value, ".") < 0) result = ValueUtilities.StringToBytes(value); else result = SBStrUtils.__Global.StrToOID(value); return result; }
		/// <summary>
		/// Input starting with "base64:" has those 7 characters cut off and the rest
		/// Base64-decoded, so "base64:QUJD" decodes "QUJD". Without the prefix, the whole string
		/// goes through StringToBytes unchanged.
		/// </summary>
		internal static byte[] DecodeBase64Prefixed(string value) { string encoded = ""; byte[] result = null; if (!SBStrUtils.__Global.StringStartsWith(value, "base64:", true)) result = ValueUtilities.StringToBytes(value); else { encoded = ValueUtilities.SubstringFrom(value, 7 + ValueUtilities.Zero()); result = SBEncoding.__Global.Base64DecodeArray(encoded); } return result; }
		/// <summary>
		/// Tests a passphrase by setting it on the key and asking PassphraseValid. The finally
		/// block restores the previous passphrase whether the check returns or throws, so the key
		/// is left as it was found.
		/// </summary>
		internal static bool CheckKeyPassphrase(SBPGPKeys.TElPGPCustomSecretKey Key, string Passphrase) { string previous = Key.Passphrase; try { Key.Passphrase = Passphrase; return Key.PassphraseValid(); } finally { Key.Passphrase = previous; } }
		/// <summary>
		/// Double-checked under the global lock, and HandlersRegistered is set only after all three
		/// registrations succeed. The three handlers are unregistered first; an exception there
		/// goes to DefaultExceptionHandler and is rethrown only when it returns true. The handlers
		/// are then registered in the fixed order advanced public-key, password, public-key.
		/// </summary>
		internal static void InitSecurityHandlers() { if (HandlersRegistered) return; SBUtils.__Global.AcquireGlobalLock(); try { if (HandlersRegistered) return; SBPDF.__Global.Initialize(); SBPDFSecurity.__Global.Initialize(); SBPAdES.__Global.Initialize(); try { SBPDF.__Global.UnregisterSecurityHandler(SBPDFSecurity.TElPDFPasswordSecurityHandler.MetaClass.Instance); SBPDF.__Global.UnregisterSecurityHandler(SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass.Instance); SBPDF.__Global.UnregisterSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance); } catch (Exception ex) { if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, "")) throw; } SBPDF.__Global.RegisterSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance); SBPDF.__Global.RegisterSecurityHandler(SBPDFSecurity.TElPDFPasswordSecurityHandler.MetaClass.Instance); SBPDF.__Global.RegisterSecurityHandler(SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass.Instance); HandlersRegistered = true; } finally { SBUtils.__Global.ReleaseGlobalLock(); } }
		/// <summary>
		/// Splits a name like "Items[2]" into baseName (built by StringRemove from the '['
		/// position) and index 2. A missing bracket, ']' before '[', or non-numeric text throws
		/// "Invalid property name". An index equal to or above count throws "Property index out of
		/// bound". Only the upper bound is checked.
		/// </summary>
		internal static void ParsePropertyIndex(string name, int count, ref int index, ref string baseName) { int openPos = SBStrUtils.__Global.StringIndexOf(name, '['), closePos = SBStrUtils.__Global.StringIndexOf(name, ']'); if (openPos >= 0 && closePos >= 0 && closePos > openPos) { baseName = SBStrUtils.__Global.StringRemove(name, openPos); try { index = ValueUtilities.ParseInt(SBStrUtils.__Global.StringSubstring(name, openPos + 1, closePos - openPos - 1)); } catch (Exception) { ValueUtilities.ThrowWithCode(1048580, "Invalid property name"); } if (index >= count) ValueUtilities.ThrowWithCode(1048580, "Property index out of bound"); } else ValueUtilities.ThrowWithCode(1048580, "Invalid property name"); }
		internal static void SetupVirtualTSPClient(SBTSPClient.TElFileTSPClient Client, string URI, bool AllowHashAlgOverride) { if (!SBStrUtils.__Global.StringStartsWith(URI, "virtual://", true)) ValueUtilities.ThrowWithCode(1048584, "Unsupported timestamp type"); UrlParser parser = new UrlParser(); try { parser.Parse(URI); string policy = parser.GetParamOrDefault("reqpolicy", ""); if (!ValueUtilities.IsNullOrEmptyString(policy)) Client.ReqPolicy = SBStrUtils.__Global.StrToOID(policy); string hashName = parser.GetParamOrDefault("halg", ""); if (!ValueUtilities.IsNullOrEmptyString(hashName)) { int hashAlgorithm = CryptoHelpers.GetHashAlgorithmId(hashName); if (Client.HashAlgorithm != hashAlgorithm) { if (AllowHashAlgOverride) Client.HashAlgorithm = hashAlgorithm; else ValueUtilities.ThrowWithCode(1048584, "Invalid virtual timestamp settings (failed to override hash algorithm)"); } } string setting = parser.GetParamOrDefault("includecerts", ""); Client.IncludeCertificates = SBStrUtils.__Global.StringEquals(setting, "true", true); setting = parser.GetParamOrDefault("hashonly", ""); Client.HashOnlyNeeded = SBStrUtils.__Global.StringEquals(setting, "true", true); setting = parser.GetParamOrDefault("ignorenonce", ""); if (SBStrUtils.__Global.StringEquals(setting, "true", true)) Client.Options = Client.Options | 4; } finally { object disposable = parser; ValueUtilities.DisposeAndNull(ref disposable); } }
		/// <summary>
		/// Remaps each source bit to a new position, so the bits are not passed through. For
		/// example, flags 5 (bits 1 and 4) becomes 1 | 2 = 3, and flags 2 becomes 8.
		/// ConvertIntToFlags does the reverse mapping.
		/// </summary>
		internal static int ConvertFlagsToInt(short flags) { int result = 0; if ((flags & 1) != 0) result |= 1; if ((flags & 4) != 0) result |= 2; if ((flags & 16) != 0) result |= 4; if ((flags & 2) != 0) result |= 8; if ((flags & 64) != 0) result |= 0x10; if ((flags & 8) != 0) result |= 0x20; if ((flags & 128) != 0) result |= 0x40; if ((flags & 256) != 0) result |= 0x80; if ((flags & 512) != 0) result |= 0x100; if ((flags & 1024) != 0) result |= 0x200; if ((flags & 2048) != 0) result |= 0x400; return result; }
		/// <summary>
		/// Mirror of ConvertFlagsToInt: 3 becomes 1 | 4 = 5 and 8 becomes 2. Input bits above 1024
		/// are dropped.
		/// </summary>
		internal static short ConvertIntToFlags(int flags) { short result = (short)0; if ((flags & 1) != 0) result |= 1; if ((flags & 2) != 0) result |= 4; if ((flags & 4) != 0) result |= 16; if ((flags & 8) != 0) result |= 2; if ((flags & 16) != 0) result |= 64; if ((flags & 32) != 0) result |= 8; if ((flags & 64) != 0) result |= 128; if ((flags & 128) != 0) result |= 256; if ((flags & 256) != 0) result |= 512; if ((flags & 512) != 0) result |= 1024; if ((flags & 1024) != 0) result |= 2048; return result; }
		/// <summary>
		/// Swaps source bits 16↔1, 32↔2 and 2↔8→ see the order: 16→1, 32→2, 4→4, 2→8, 1→16, 8→32,
		/// and copies bits 64 and up unchanged. So 17 stays 17 and 2 becomes 8. The short's sign
		/// bit is tested with -32768 and mapped to OptionBit32768.
		/// </summary>
		internal static int ConvertFlagsToIntExtended(short flags) { int result = 0; if ((flags & 16) != 0) result |= 1; if ((flags & 32) != 0) result |= 2; if ((flags & 4) != 0) result |= 4; if ((flags & 2) != 0) result |= 8; if ((flags & 1) != 0) result |= 16; if ((flags & 8) != 0) result |= 32; if ((flags & 64) != 0) result |= 64; if ((flags & 128) != 0) result |= 128; if ((flags & 256) != 0) result |= 256; if ((flags & 512) != 0) result |= 512; if ((flags & 1024) != 0) result |= 1024; if ((flags & 2048) != 0) result |= 2048; if ((flags & 4096) != 0) result |= 4096; if ((flags & 8192) != 0) result |= 8192; if ((flags & 16384) != 0) result |= 16384; if ((flags & -32768) != 0) result |= OptionBit32768; return result; }
		/// <summary>
		/// Returns "" for null or when both Alias and Address are empty. Returns the bare Address
		/// when there is no alias, else "\"Alias\" &lt;Address&gt;". An alias with an empty address
		/// still gives "\"Alias\" &lt;&gt;".
		/// </summary>
		internal static string FormatMailAddress(SBMIME.TElMailAddress Source) { string result = ValueUtilities.Empty(); if (Source == null || ValueUtilities.IsNullOrEmptyString(Source.Alias) && ValueUtilities.IsNullOrEmptyString(Source.Address)) return result; if (ValueUtilities.IsNullOrEmptyString(Source.Alias)) return Source.Address; return "\"" + Source.Alias + "\" <" + Source.Address + ">"; }
		/// <summary>
		/// Produces "\"Name\": a, b;" from the group's addresses, each formatted by
		/// FormatMailAddress. A separator is added only after non-empty accumulated text. A group
		/// with no addresses yields "\"Name\": ;".
		/// </summary>
		internal static string FormatMailGroup(SBMIME.TElMailAddressGroup Source) { string result, addresses; int i; string formatted = null; if (Source == null) return ValueUtilities.Empty(); result = "\"" + Source.Name + "\": "; addresses = ValueUtilities.Empty(); for (i = 0; i < Source.AddressesCount; i++) { formatted = FormatMailAddress(Source[i]); if (!ValueUtilities.IsNullOrEmptyString(addresses)) addresses += ", "; addresses += formatted; } result += addresses + ";"; return result; }
		/// <summary>
		/// Writes all groups first, then the loose addresses, joined by ", ". Returns "" for null
		/// or for a list with neither.
		/// </summary>
		internal static string FormatMailAddresses(SBMIME.TElMailAddressList Source) { int i = 0; string formatted, result = ValueUtilities.Empty(); if (Source == null || Source.Count == 0 && Source.GroupsCount == 0) return result; for (i = 0; i < Source.GroupsCount; i++) { formatted = FormatMailGroup(Source.GetGroup(i)); if (!ValueUtilities.IsNullOrEmptyString(result)) result += ", "; result += formatted; } for (i = 0; i < Source.Count; i++) { formatted = FormatMailAddress(Source.GetAddress(i)); if (!ValueUtilities.IsNullOrEmptyString(result)) result += ", "; result += formatted; } return result; }
		/// <summary>
		/// Starts from the field's Value and appends "; name=value" for each parameter. If Value is
		/// empty, the first parameter is written without the leading "; ".
		/// </summary>
		internal static string FormatHeaderField(SBMIME.TElMessageHeaderField Source) { int i = 0; string paramName, paramValue, result = ValueUtilities.Empty(); if (Source == null) return result; result = Source.Value; if (Source.ParamsCount == 0) return result; for (i = 0; i < Source.ParamsCount; i++) { paramName = Source.GetParamName(i); paramValue = Source.GetParamValue(i); if (!ValueUtilities.IsNullOrEmptyString(result)) result += "; "; result = result + paramName + "=" + paramValue; } return result; }
		/// <summary>
		/// Joins set-flag keywords, then clear-flag keywords, with single spaces, and appends
		/// criteria after them. For example, setFlags 33, clearFlags 2 and criteria "NEW" give
		/// "ANSWERED SEEN UNDELETED NEW". With no flags the result is criteria alone, or "ALL" when
		/// criteria is empty. Bit 16 of clearFlags adds nothing.
		/// </summary>
		internal static string BuildImapFlagsString(string criteria, int setFlags, int clearFlags) { string result = ValueUtilities.Empty(), separator = ValueUtilities.Empty(); if ((setFlags & 1) != 0) { result = "ANSWERED"; separator = " "; } if ((setFlags & 2) != 0) { result += separator + "DELETED"; separator = " "; } if ((setFlags & 4) != 0) { result += separator + "DRAFT"; separator = " "; } if ((setFlags & 8) != 0) { result += separator + "FLAGGED"; separator = " "; } if ((setFlags & 16) != 0) { result += separator + "RECENT"; separator = " "; } if ((setFlags & 32) != 0) { result += separator + "SEEN"; separator = " "; } if ((setFlags & 64) != 0) { result += separator + "KEYWORD $Forwarded"; separator = " "; } if ((setFlags & 128) != 0) { result += separator + "KEYWORD $MDNSent"; separator = " "; } if ((setFlags & 256) != 0) { result += separator + "KEYWORD $Junk"; separator = " "; } if ((setFlags & 512) != 0) { result += separator + "KEYWORD $NotJunk"; separator = " "; } if ((setFlags & 1024) != 0) { result += separator + "KEYWORD $Phishing"; separator = " "; } if ((clearFlags & 1) != 0) { result += separator + "UNANSWERED"; separator = " "; } if ((clearFlags & 2) != 0) { result += separator + "UNDELETED"; separator = " "; } if ((clearFlags & 4) != 0) { result += separator + "UNDRAFT"; separator = " "; } if ((clearFlags & 8) != 0) { result += separator + "UNFLAGGED"; separator = " "; } if ((clearFlags & 32) != 0) { result += separator + "UNSEEN"; separator = " "; } if ((clearFlags & 64) != 0) { result += separator + "UNKEYWORD $Forwarded"; separator = " "; } if ((clearFlags & 128) != 0) { result += separator + "UNKEYWORD $MDNSent"; separator = " "; } if ((clearFlags & 256) != 0) { result += separator + "UNKEYWORD $Junk"; separator = " "; } if ((clearFlags & 512) != 0) { result += separator + "UNKEYWORD $NotJunk"; separator = " "; } if ((clearFlags & 1024) != 0) { result += separator + "UNKEYWORD $Phishing"; separator = " "; } if (ValueUtilities.IsNullOrEmptyString(result)) { if (ValueUtilities.IsNullOrEmptyString(criteria)) result = "ALL"; else result = criteria; } else if (!ValueUtilities.IsNullOrEmptyString(criteria)) result += " " + criteria; return result; }
		/// <summary>
		/// Returns false for a null or empty array, otherwise true on the first case-insensitive
		/// match.
		/// </summary>
		internal static bool ContainsIgnoreCase(string[] items, string value) { int i = 0; bool result = false; int count = items != null ? items.Length : 0; if (count == 0) return result; if (items != null) { for (i = 0; i < items.Length; i++) { if (SBStrUtils.__Global.StringEqualsIgnoreCase(items[i], value)) { result = true; return result; } } } return result; }
		/// <summary>
		/// True when every bit set in flags is also set in mask. For example, flags 5 with mask 7
		/// is true, and flags 9 with mask 7 is false. HasAllFlagsAlt and HasAllFlagsOther compute
		/// the same thing.
		/// </summary>
		internal static bool HasAllFlags(int flags, int mask) { bool result = (flags & mask) == flags; return result; }
		/// <summary>
		/// Sets or clears Flag in Included and leaves the other bits alone. For example, Included 5
		/// with Flag 2 set gives 7, and Included 5 with Flag 4 cleared gives 1.
		/// </summary>
		internal static void SetExtensionIncluded(SBX509Ext.TElCertificateExtensions Extensions, int Flag, bool Include) { if (Include) Extensions.Included = Extensions.Included | Flag; else Extensions.Included = Extensions.Included & ~Flag; }
		internal static bool HasAllFlagsAlt(int flags, int mask) { bool result = (flags & mask) == flags; return result; }
		internal static bool HasAllFlagsOther(int flags, int mask) { bool result = (flags & mask) == flags; return result; }
		/// <summary>
		/// The invariant culture is read-only, so it is cloned to get a writable copy before the
		/// separator is assigned.
		/// </summary>
		internal static void InitDotDecimalCulture() { DotDecimalCulture = CultureInfo.InvariantCulture.Clone() as CultureInfo; DotDecimalCulture.NumberFormat.NumberDecimalSeparator = "."; }
		/// <summary>
		/// Checks SecureBlackboxErrorBase before ESecureBlackboxError. Any other exception, or
		/// null, yields 0.
		/// </summary>
		internal static int GetErrorCode(Exception error) { int result = 0; if (error is SecureBlackboxErrorBase) { result = ((SecureBlackboxErrorBase)error).GetErrorCode(); } else if (error is SBBaseClasses.ESecureBlackboxError) { result = ((SBBaseClasses.ESecureBlackboxError)error).ErrorCode; } else { result = 0; } return result; }
		internal static string GetExceptionTypeName(Exception error) { string result = null; if (error == null) result = ValueUtilities.Empty(); else result = error.GetType().FullName; return result; }
		/// <summary>
		/// The type name comes from GetExceptionTypeName, giving "[Full.Type.Name] message".
		/// </summary>
		internal static string FormatExceptionText(Exception error) { string result = "[" + GetExceptionTypeName(error) + "] " + error.Message; return result; }
		/// <summary>
		/// Appends the error code in decimal and as hex (width 5) only when it is non-zero. The
		/// supplementary code is added inside the same parentheses only when it is also non-zero.
		/// </summary>
		internal static string FormatSecureBlackboxExceptionMessage(SBBaseClasses.ESecureBlackboxError E) { string result = "[" + GetExceptionTypeName(E) + "] " + E.Message; if (E.ErrorCode != 0) { result += " (" + ValueUtilities.IntToString(E.ErrorCode) + "/0x" + ValueUtilities.ToHexString(E.ErrorCode, 5); if (E.SupplErrorCode != 0) result += ", " + ValueUtilities.IntToString(E.SupplErrorCode) + "/0x" + ValueUtilities.ToHexString(E.SupplErrorCode, 5); result += ")"; } return result; }
		/// <summary>
		/// A non-zero code is appended as "(decimal/0xhex)" with width 8. When error is non-null,
		/// its text goes on a new line ("\r\n" only after non-empty text), and library errors get
		/// the richer format with codes.
		/// </summary>
		internal static string FormatErrorMessage(int code, string message, Exception error) { string result = null; if (code == 0) result = message; else result = message + " (" + ValueUtilities.IntToString(code) + "/0x" + ValueUtilities.ToHexString(code, 8) + ")"; if (error == null) return result; if (!ValueUtilities.IsNullOrEmptyString(result)) result += "\r\n"; if (error is SBBaseClasses.ESecureBlackboxError) result += FormatSecureBlackboxExceptionMessage(error as SBBaseClasses.ESecureBlackboxError); else result += FormatExceptionText(error); return result; }
		/// <summary>
		/// Matches either the XML Encryption URI or a short name, ignoring case. span.Start
		/// receives a family code and span.End the key size in bits. span.End stays 0 for 3DES, DES
		/// and SEED. A null or empty name is treated as AES256, giving Start 1 and End 256. Unknown
		/// names return false, and Start is left as it was.
		/// </summary>
		internal static bool TryParseEncryptionAlgorithm(string name, Span span) { span.End = 0; bool result = true; if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc") || ValueUtilities.EqualsIgnoreCase(name, "3DES")) span.Start = 0; else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmlenc#des-cbc") || ValueUtilities.EqualsIgnoreCase(name, "DES")) span.Start = 3; else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmlenc#aes128-cbc") || ValueUtilities.EqualsIgnoreCase(name, "AES128")) { span.Start = 1; span.End = 128; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmlenc#aes192-cbc") || ValueUtilities.EqualsIgnoreCase(name, "AES192")) { span.Start = 1; span.End = 192; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmlenc#aes256-cbc") || string.IsNullOrEmpty(name) || ValueUtilities.EqualsIgnoreCase(name, "AES256")) { span.Start = 1; span.End = 256; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc") || ValueUtilities.EqualsIgnoreCase(name, "Camellia128")) { span.Start = 2; span.End = 128; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc") || ValueUtilities.EqualsIgnoreCase(name, "Camellia192")) { span.Start = 2; span.End = 192; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc") || ValueUtilities.EqualsIgnoreCase(name, "Camellia256")) { span.Start = 2; span.End = 256; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2001/04/xmldsig-more#arcfour") || ValueUtilities.EqualsIgnoreCase(name, "RC4")) { span.Start = 4; span.End = 128; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc") || ValueUtilities.EqualsIgnoreCase(name, "SEED")) span.Start = 5; else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2009/xmlenc11#aes128-gcm") || ValueUtilities.EqualsIgnoreCase(name, "AES128GCM")) { span.Start = 6; span.End = 128; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2009/xmlenc11#aes192-gcm") || ValueUtilities.EqualsIgnoreCase(name, "AES192GCM")) { span.Start = 6; span.End = 192; } else if (ValueUtilities.EqualsIgnoreCase(name, "http://www.w3.org/2009/xmlenc11#aes256-gcm") || ValueUtilities.EqualsIgnoreCase(name, "AES256GCM")) { span.Start = 6; span.End = 256; } else result = false; return result; }
		/// <summary>
		/// Same double-checked pattern as InitSecurityHandlers. The flag is set last, so if an
		/// Initialize call throws, the next call tries again.
		/// </summary>
		internal static void InitMimeSupport() { if (MimeInitialized) return; SBUtils.__Global.AcquireGlobalLock(); try { if (MimeInitialized) return; SBMIME.__Global.Initialize(); SBSMIMECore.__Global.Initialize(); SBSMIMECAdES.__Global.Initialize(); MimeInitialized = true; } finally { SBUtils.__Global.ReleaseGlobalLock(); } }
		/// <summary>
		/// Path.GetExtension keeps the leading dot, so "a.txt" gives ".txt", which becomes "txt". A
		/// name without an extension gives "".
		/// </summary>
		internal static string GetFileExtensionWithoutDot(string fileName) { string result = Path.GetExtension(fileName); if (SBStrUtils.__Global.StringStartsWith(result, ".")) result = ValueUtilities.SubstringFrom(result, ValueUtilities.Zero() + 1); return result; }
		/// <summary>
		/// Codes 1–3 select 8bit, Base64 and quoted-printable. Any other code means auto-detect.
		/// </summary>
		internal static SBMIME.TElHeaderEncoding EncodingToHeaderEncoding(int Encoding) { SBMIME.TElHeaderEncoding result = default(SBMIME.TElHeaderEncoding); int encodingKind = Encoding; switch (encodingKind) { case 1: result = SBMIME.TElHeaderEncoding.he8bit; break; case 2: result = SBMIME.TElHeaderEncoding.heBase64; break; case 3: result = SBMIME.TElHeaderEncoding.heQuotedPrintable; break; default: result = SBMIME.TElHeaderEncoding.heAutoDetect; break; } return result; }
		/// <summary>
		/// Uses the same codes as EncodingToHeaderEncoding. Any other code gives "", not a name.
		/// </summary>
		internal static string ContentTransferEncodingName(int encoding) { string result = null; int encodingKind = encoding; switch (encodingKind) { case 1: result = "8bit"; break; case 2: result = "base64"; break; case 3: result = "quoted-printable"; break; default: result = ValueUtilities.Empty(); break; } return result; }
		/// <summary>
		/// Takes 0, 1, 3 and 4 as lowest to highest. 2 and every out-of-range value become
		/// mpNormal.
		/// </summary>
		internal static SBMIME.TElMIMEMessagePriority IntToPriority(int Value) { SBMIME.TElMIMEMessagePriority result = default(SBMIME.TElMIMEMessagePriority); int priority = Value; switch (priority) { case 0: result = SBMIME.TElMIMEMessagePriority.mpLowest; break; case 1: result = SBMIME.TElMIMEMessagePriority.mpLow; break; case 3: result = SBMIME.TElMIMEMessagePriority.mpHigh; break; case 4: result = SBMIME.TElMIMEMessagePriority.mpHighest; break; default: result = SBMIME.TElMIMEMessagePriority.mpNormal; break; } return result; }
		/// <summary>
		/// Needs at least two characters with '"' at both ends, so "\"\"" is true while a lone "\""
		/// or null is false.
		/// </summary>
		internal static bool IsQuotedString(string value) { bool result = false; int length = value != null ? value.Length : 0; if (length < 2) return result; if (value[ValueUtilities.Zero()] != '"') return result; if (value[length - ValueUtilities.One()] != '"') return result; result = true; return result; }
		internal static bool IsAngleBracketed(string value) { bool result = false; int length = value != null ? value.Length : 0; if(length < 2) { return result; }
			if (value[ValueUtilities.Zero()] != '<') { return result; }
			if (value[length - ValueUtilities.One()] != '>') { return result; }
			result = true; return result; }
		/// <summary>
		/// Switches on the enum's underlying integer. 0, 1, 3 and 4 pass through, and anything else
		/// gives 2, the value IntToPriority maps to mpNormal.
		/// </summary>
		internal static int PriorityToInt(SBMIME.TElMIMEMessagePriority Value) { int result = 0; SBMIME.TElMIMEMessagePriority priority = Value; switch ((int)priority) { case 0: result = 0; break; case 1: result = 1; break; case 3: result = 3; break; case 4: result = 4; break; default: result = 2; break; } return result; }
		/// <summary>
		/// Strips one pair of surrounding quotes, so "\"abc\"" becomes "abc". Null, short or
		/// unquoted input is returned unchanged.
		/// </summary>
		internal static string UnquoteString(string value) { int length = value != null ? value.Length : 0; if(length < 2) { return value; }
			if (value[ValueUtilities.Zero()] != '"' || value[length - ValueUtilities.One()] != '"')
				return value;
			return ValueUtilities.SubstringSafe(value, ValueUtilities.Zero() + 1, length - 2); }
		/// <summary>
		/// Same rule as UnquoteString for '&lt;' and '&gt;': "&lt;id@x&gt;" becomes "id@x".
		/// </summary>
		internal static string UnwrapAngleBrackets(string value) { int length = value != null ? value.Length : 0; if(length < 2) { return value; }
			if (value[ValueUtilities.Zero()] != '<' || value[length - ValueUtilities.One()] != '>')
				return value;
			return ValueUtilities.SubstringSafe(value, ValueUtilities.Zero() + 1, length - 2); }
		/// <summary>
		/// Returns "" when the RFC 822 text cannot be parsed, otherwise the parsed universal time
		/// formatted by FormatDateTime.
		/// </summary>
		internal static string ConvertRfc822DateToUtc(string value) { DateTime parsed = SBDateUtils.__Global.EmptyDateTime(); string result = null; if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(value, ref parsed)) result = ValueUtilities.FormatDateTime(parsed); else result = ValueUtilities.Empty(); return result; }
		/// <summary>
		/// A non-empty Name becomes the subtype, with Path or "image" as the type. Otherwise a Path
		/// other than "image", or any Path with no Source, is used as the type alone. Failing both,
		/// the type comes from Source's extension: "pic.jpg" gives image/jpeg, and a missing
		/// extension gives application/octet-stream.
		/// </summary>
		internal static void SetImageContentType(ProtectedItem Attachment, SBMIME.TElMessagePart Part) { if (!ValueUtilities.IsNullOrEmptyString(Attachment.Name)) { if (ValueUtilities.IsNullOrEmptyString(Attachment.Path)) { Part.SetContentType("image", false); } else { Part.SetContentType(Attachment.Path, false); } Part.SetContentSubtype(Attachment.Name, false); return; } if (!ValueUtilities.IsNullOrEmptyString(Attachment.Path) && (!SBStrUtils.__Global.StringEquals(Attachment.Path, "image", true) || ValueUtilities.IsNullOrEmptyString(Attachment.Source))) { Part.SetContentType(Attachment.Path, false); return; } string extension = GetFileExtensionWithoutDot(Attachment.Source); if (ValueUtilities.IsNullOrEmptyString(extension)) { Part.SetContentType("application", false); Part.SetContentSubtype("octet-stream", false); return; } if (SBStrUtils.__Global.StringEquals(extension, "jpg")) extension = "jpeg"; Part.SetContentType("image", false); Part.SetContentSubtype(extension, false); }
		/// <summary>
		/// Case-insensitive match against 16 fixed header names. For example, "subject" returns
		/// true.
		/// </summary>
		internal static bool IsStandardHeaderName(string name) { string[] names = null; int i; bool result = true; names = new string[] { "Bcc", "Cc", "Comments", "Date", "From", "In-Reply-To", "Keywords", "Message-ID", "References", "Reply-To", "Return-Path", "Sender", "Subject", "To", "X-Mailer", "X-Priority" }; for (i = 0; i < names.Length; i++) { if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, names[i])) { return result; } } result = false; return result; }
		/// <summary>
		/// Takes the text between the first '(' and the first ')', so "a (b) c" gives "b". It
		/// returns "" when either is missing or when the substring call throws.
		/// </summary>
		internal static string ExtractParenthesizedText(string value) { try { int openPos = ValueUtilities.IndexOfOrdinal(value, "("), closePos = ValueUtilities.IndexOfOrdinal(value, ")"); if (openPos >= ValueUtilities.Zero() && closePos >= ValueUtilities.Zero()) { return ValueUtilities.SubstringSafe(value, openPos + 1, closePos - openPos - 1); } else return ""; } catch (Exception ) { return ""; } }
		/// <summary>
		/// The flag is set before the calls, so later calls return at once even if a registration
		/// throws part-way. No lock is taken here, unlike the other initializers.
		/// </summary>
		internal static void RegisterAllErrors() { if (ErrorsRegistered) return; ErrorsRegistered = true; SBAuthenticode.__Global.RegisterErrors(); SBCAdES.__Global.RegisterErrors(); SBCRL.__Global.RegisterErrors(); SBDC.__Global.RegisterErrors(); SBDCStateStorage.__Global.RegisterErrors(); SBHTTPSCommon.__Global.RegisterErrors(); SBIMAPClient.__Global.RegisterErrors(); SBMessages.__Global.RegisterErrors(); SBOAuth2.__Global.RegisterErrors(); SBOCSPCommon.__Global.RegisterErrors(); SBOfficeConstants.__Global.RegisterErrors(); SBPDFCore.__Global.RegisterErrors(); SBPDF.__Global.RegisterErrors(); SBPOP3Client.__Global.RegisterErrors(); SBSASL.__Global.RegisterErrors(); SBSftpCommon.__Global.RegisterErrors(); SBSimpleFTPS.__Global.RegisterErrors(); SBSMTPClient.__Global.RegisterErrors(); SBSocket.__Global.RegisterErrors(); SBSSHKeyStorage.__Global.RegisterErrors(); SBSSLConstants.__Global.RegisterErrors(); SBTSPCommon.__Global.RegisterErrors(); SBWebDAVCommon.__Global.RegisterErrors(); SBXMLDefs.__Global.RegisterErrors(); SBXMLSAMLCommon.__Global.RegisterErrors(); SBSimpleOAuth2.__Global.RegisterErrors(); }
	}
}
