/*
 * Holds shared constants and static helpers for signing, PDF and mail wrapper code: aliases of
 * library enumerations, policy document addresses and identifiers, expected digest strings, mail
 * flag bits and protocol keywords, and converters between integer codes and library enumerations.
 * Two lazy initializers each pair a bool field with the global library lock, so callers can invoke
 * them before every use of PDF or MIME classes. Error helpers turn exceptions into numeric codes
 * and display text. DecimalCulture stays null until InitializeCulture runs. The address formatters
 * nest: FormatMailAddresses calls FormatMailGroup, which calls FormatMailAddress.
 */
using System;
using System.Globalization;
using System.IO;
using SBTSPClient;
using SBX509Ext;
using SBPDFSecurity;
using SBPAdES;
using SBBaseClasses;
using SBMIME;
using SBAuthenticode;
using SBPKCS7Utils;

namespace CadesSigning {
	public static class SecureBlackboxConstants {
		/// <summary>
		/// Four aliases of the library's signature forms, so callers can name the form without
		/// referring to the enumeration type.
		/// </summary>
		public const SignatureForm csaSignEnveloping = SignatureForm.csaSignEnveloping;
		public const SignatureForm csaSignDetached = SignatureForm.csaSignDetached;
		public const SignatureForm csaCountersign = SignatureForm.csaCountersign;
		public const SignatureForm csaAddSerialSignature = SignatureForm.csaAddSerialSignature;
		/// <summary>
		/// Aliases of the archive upgrade modes, kept as constants so they can be used in switch
		/// labels and default parameter values.
		/// </summary>
		public const ArchiveUpgradeMode UpgradeMode = ArchiveUpgradeMode.cuaUpgrade;
		public const ArchiveUpgradeMode ArchiveBaselineMode = ArchiveUpgradeMode.cuaArchiveBaseline;
		public const ArchiveUpgradeMode ArchiveExtendedMode = ArchiveUpgradeMode.cuaArchiveExtended;
		public const ArchiveUpgradeMode TimestampMode = ArchiveUpgradeMode.cuaTimestamp;
		/// <summary>
		/// The four validation levels, from no check through signature only and chain only to both
		/// together.
		/// </summary>
		public const SignatureValidationMode ValidationNone = SignatureValidationMode.cvoDontValidate;
		public const SignatureValidationMode ValidateSignatureOnly = SignatureValidationMode.cvoValidateSignature;
		public const SignatureValidationMode ValidateChainOnly = SignatureValidationMode.cvoValidateChain;
		public const SignatureValidationMode ValidateSignatureAndChain = SignatureValidationMode.cvoValidateSignatureAndChain;
		/// <summary>
		/// Null until InitializeCulture assigns it, so any number formatting with it must come
		/// after that call.
		/// </summary>
		internal static System.Globalization.CultureInfo DecimalCulture;
		/// <summary>
		/// Buffer sizes in bytes: 16384 is 16 × 1024 and 10240 is 10 × 1024.
		/// </summary>
		public const int Size16K = 16384;
		public const int Size10K = 10240;
		/// <summary>
		/// 65535 is the largest value a 16-bit unsigned field can hold.
		/// </summary>
		public const int MaxUInt16 = 65535;
		/// <summary>
		/// 0x1F covers bits 0x01 to 0x10, that is Answered, Deleted, Draft, Flagged and Recent, and
		/// leaves out Seen (0x20).
		/// </summary>
		public const short FlagMask = (short)0x1F;
		/// <summary>
		/// Bit layout that ConvertFlagsToInt produces, ConvertFlagsToShort consumes and
		/// BuildSearchCriteria tests; each flag takes exactly one bit.
		/// </summary>
		public const int FlagAnswered = 0x0001;
		public const int FlagDeleted = 0x0002;
		public const int FlagDraft = 0x0004;
		public const int FlagFlagged = 0x0008;
		public const int FlagRecent = 0x0010;
		public const int FlagSeen = 0x0020;
		/// <summary>
		/// IMAP FETCH item list; formatting {0} with HeaderKeyword gives BODY.PEEK[HEADER], and
		/// with HeaderFieldsTemplate filled from HeaderFieldList it gives BODY.PEEK[HEADER.FIELDS
		/// (FROM TO DATE SUBJECT X-PRIORITY)]. BODY.PEEK fetches without setting the message's seen
		/// flag.
		/// </summary>
		public const string FetchItemsTemplate = "UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]";
		public const string HeaderKeyword = "HEADER";
		public const string HeaderFieldsTemplate = "HEADER.FIELDS ({0})";
		public const string HeaderFieldList = "FROM TO DATE SUBJECT X-PRIORITY";
		/// <summary>
		/// Comma-separated mechanism names, without spaces, in the order listed.
		/// </summary>
		public const string SaslPlainMechanisms = "PLAIN,DIGEST-MD5,CRAM-MD5";
		public const int SB_OUTPUT_INTENT_GTS_PDFA1_RGB = 1;
		public const int SB_OUTPUT_INTENT_GTS_PDFX_RGB = 2;
		/// <summary>
		/// Address of a public timestamp service.
		/// </summary>
		public const string FreeTsaUrl = "https://freetsa.org/tsr";
		/// <summary>
		/// Addresses of .der policy files; the suffix after the policy letters gives the version.
		/// </summary>
		public const string PadesAdRbV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_0.der";
		public const string PadesAdRbV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RB_v1_1.der";
		public const string PadesAdRtV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_0.der";
		public const string PadesAdRtV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RT_v1_1.der";
		public const string PadesAdRcV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_0.der";
		public const string PadesAdRcV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_1.der";
		public const string PadesAdRcV12Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RC_v1_2.der";
		public const string PadesAdRaV10Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_0.der";
		public const string PadesAdRaV11Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_1.der";
		public const string PadesAdRaV12Url = "http://politicas.icpbrasil.gov.br/PA_PAdES_AD_RA_v1_2.der";
		/// <summary>
		/// Each value is 64 hex characters, which is 32 bytes, the length of a SHA-256 digest.
		/// Entries 01 to 10 are upper-case hex and 11 to 20 lower-case, so a text comparison
		/// against them has to allow for case.
		/// </summary>
		public const string ExpectedHash01 = "501D69B4B71FC6E57323C2C74131A9C8C62409BE378BA788DC288555611B9E58";
		public const string ExpectedHash02 = "44FC5816EB2D705D8C8F022A7F93B3FB49EDFAE1A7B9149EF6FAB833E9BB63F8";
		public const string ExpectedHash03 = "CEFBBA0147077BD216EB04D2B25C56C3D4AC60DBBE08CDD697D2DCD0029B56E8";
		public const string ExpectedHash04 = "FA1D44E76AD91E2F6CD471B6987E9C0F1C70D4B70DA0956E7BECF4DC792C0C1F";
		public const string ExpectedHash05 = "B3D8A9EF6B475A8CD62F07B3EDB8B0BD974DD15A165EEB197BD987D7591E0FEE";
		public const string ExpectedHash06 = "3FE5E1EEEA9F6723568DC9E2C313C0E19C817FAA923AB29B52EA76D1FB53027C";
		public const string ExpectedHash07 = "9F743696B821E535252C17DF754CD9379FD2D3B6870179248C64A5C80604399D";
		public const string ExpectedHash08 = "6D1DD552117D1DE402F515F9F77EF9D30B2162995F93A2290C134C9C24387BDF";
		public const string ExpectedHash09 = "2AC50C5BE4CCDDE5C240A4A304F7021642841642AA0ED8B403E6C518DD9D81B6";
		public const string ExpectedHash10 = "1F1B8E74BE9626BC1702D40CE1C126EB1C9CAF7BADE6B1FD779C8F60E733DD7C";
		public const string Sha256Name = "SHA256";
		/// <summary>
		/// Dotted object identifiers; the forms ending in .1 and .2 extend the shorter base form by
		/// one arc.
		/// </summary>
		public const string PolicyOid11 = "2.16.76.1.7.1.11.1";
		public const string PolicyOid11Variant = "2.16.76.1.7.1.11.1.1";
		public const string PolicyOid12 = "2.16.76.1.7.1.12.1";
		public const string PolicyOid12Variant = "2.16.76.1.7.1.12.1.1";
		public const string PolicyOid13 = "2.16.76.1.7.1.13.1";
		public const string PolicyOid13Variant = "2.16.76.1.7.1.13.1.1";
		public const string PolicyOid13Alt = "2.16.76.1.7.1.13.1.2";
		public const string PolicyOid14 = "2.16.76.1.7.1.14.1";
		public const string PolicyOid14Variant = "2.16.76.1.7.1.14.1.1";
		public const string PolicyOid14Alt = "2.16.76.1.7.1.14.1.2";
		public const string ArchiveFileName = "files.tar";
		/// <summary>
		/// 1048576 bytes is 1024 × 1024.
		/// </summary>
		public const int MaxBufferSize = 1048576;
		public const string HashAlgorithmName = "SHA256";
		/// <summary>
		/// Addresses of .xml policy files, two versions per policy kind.
		/// </summary>
		public const string AdRbV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_3.xml";
		public const string AdRbV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RB_v2_4.xml";
		public const string AdRtV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_3.xml";
		public const string AdRtV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RT_v2_4.xml";
		public const string AdRvV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_3.xml";
		public const string AdRvV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RV_v2_4.xml";
		public const string AdRcV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_3.xml";
		public const string AdRcV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RC_v2_4.xml";
		public const string AdRaV23Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_3.xml";
		public const string AdRaV24Url = "http://politicas.icpbrasil.gov.br/PA_AD_RA_v2_4.xml";
		public const string ExpectedHash11 = "2938c3a45d7d852d03727ccb96680bdd21eea47481b31a824b1cb880fa3537bb";
		public const string ExpectedHash12 = "5025d98b42613378a8a3487da97d3420a273e1649a01550cfcff37b60d9cd2f9";
		public const string ExpectedHash13 = "92fd78dd52609b3a5c18eb0e9252af692f715e276748f13b9c1002bc829e34fc";
		public const string ExpectedHash14 = "1f48463d3b92848b4dde164b3a412d3a4b1e3b6f7fe82a617d107caf72dda424";
		public const string ExpectedHash15 = "84ced3bcb196dcd42cd5cc3b8dfff113eb82f8363a8d2a00d31830ecd390c625";
		public const string ExpectedHash16 = "2cfd46baf03d2c7a6c65982488704c9fd5f3c252473857f47a4552a90c533402";
		public const string ExpectedHash17 = "bfe934260df0160b4d27dc0824391313fccf703cf0190635b30adbe3383ee53e";
		public const string ExpectedHash18 = "96cce61b254c5c9afb774c06dc4e2b49b72483a3606567019f74af356ead0d21";
		public const string ExpectedHash19 = "1eae5cb2f90a106ddc914e42e82ef7049f838939c0a44332f4383d47b003af17";
		public const string ExpectedHash20 = "7045390ca06c09f511f1df2afb4d870c614e1f655de1ede2bde1fb8fbaf90da0";
		/// <summary>
		/// Dotted object identifiers whose last two arcs pair with the v2_3 and v2_4 policy files
		/// above.
		/// </summary>
		public const string OidSet6V23 = "2.16.76.1.7.1.6.2.3";
		public const string OidSet6V24 = "2.16.76.1.7.1.6.2.4";
		public const string OidSet7V23 = "2.16.76.1.7.1.7.2.3";
		public const string OidSet7V24 = "2.16.76.1.7.1.7.2.4";
		public const string OidSet8V23 = "2.16.76.1.7.1.8.2.3";
		public const string OidSet8V24 = "2.16.76.1.7.1.8.2.4";
		public const string OidSet9V23 = "2.16.76.1.7.1.9.2.3";
		public const string OidSet9V24 = "2.16.76.1.7.1.9.2.4";
		public const string OidSet10V23 = "2.16.76.1.7.1.10.2.3";
		public const string OidSet10V24 = "2.16.76.1.7.1.10.2.4";
		/// <summary>
		/// Comma-separated authentication method names for POP3 and IMAP, in the listed order.
		/// </summary>
		public const string Pop3AuthMethods = "APOP,USER,DIGEST-MD5,CRAM-MD5";
		public const string ImapAuthMethods = "LOGIN,PLAIN,DIGEST-MD5,CRAM-MD5";
		/// <summary>
		/// Status words kept in upper case.
		/// </summary>
		public const string DelayStatus = "DELAY";
		public const string FailureStatus = "FAILURE";
		public const string SuccessStatus = "SUCCESS";
		public const int ModeNone = 0;
		public const int ModeSingle = 1;
		public const int ItemKindNone = 0;
		public const int ItemKindOne = 1;
		public const int ItemKindTwo = 2;
		public const int ItemKindThree = 3;
		public const int SB_ASN1_TAG_COUNT = 50;
		public const bool IsValidationEnabled = true;
		public const bool IsCacheEnabled = true;
		/// <summary>
		/// Special prefix value and two negative start positions; being negative, they cannot clash
		/// with a real node index.
		/// </summary>
		public const string SB_XML_AUTO_PREFIX = "#auto";
		public const int SB_XML_FORMATTING_START_FROM_ROOT = -2;
		public const int SB_XML_FORMATTING_START_FROM_NODE = -1;
		/// <summary>
		/// Guard flags for EnsureMimeInitialized and EnsureSecurityHandlersRegistered; each is set
		/// to true only at the end of its initializer, inside the lock.
		/// </summary>
		internal static bool MimeInitialized = false;
		internal static bool SecurityInitialized = false;
		internal static string CachedValueOne = "";
		internal static string CachedValueTwo = "";
		/// <summary>
		/// Names indexed by ASN.1 universal tag number: 1 is BOOLEAN, 2 INTEGER, 12 UTF8String, 30
		/// BMPString, and unnamed numbers hold empty strings. SEQUENCE and SET sit at 48 and 49,
		/// which are 0x30 and 0x31, the full tag bytes of their constructed encodings. The array
		/// has 50 entries, matching SB_ASN1_TAG_COUNT, so valid indexes are 0 to 49.
		/// </summary>
		public static readonly string[] SB_ASN1_TAG_NAMES = new String[] {
			"",
			"BOOLEAN",
			"INTEGER",
			"BIT STRING",
			"OCTET STRING",
			"NULL",
			"OBJECT IDENTIFIER",
			"",
			"",
			"REAL",
			"ENUMERATED",
			"",
			"UTF8String",
			"",
			"",
			"",
			"",
			"",
			"NumericString",
			"PrintableString",
			"T61String",
			"VideotexString",
			"IA5String",
			"UTCTime",
			"GeneralizedTime",
			"GraphicString",
			"VisibleString",
			"GeneralString",
			"UniversalString",
			"",
			"BMPString",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"",
			"SEQUENCE",
			"SET"
		};
		
		internal static void SetupVirtualTSPClient(TElFileTSPClient Client, string URI, bool AllowHashAlgOverride) {
			if (!SBStrUtils.__Global.StringStartsWith(URI, "virtual://", true)) {
				ErrorUtils._iGc(0x100008, "Unsupported timestamp type");
			}
			
			VirtualTspSettings UrlHelper = new VirtualTspSettings();
			try {
				UrlHelper._dpc(URI);
				// A policy is applied only when reqpolicy gives a value; it is converted from
				// dotted text to encoded identifier bytes.
				string Value = UrlHelper._0v("reqpolicy", "");
				if (!ErrorUtils._bM(Value)) {
					Client.ReqPolicy = SBStrUtils.__Global.StrToOID(Value);
				}
				
				Value = UrlHelper._0v("halg", "");
				if (!ErrorUtils._bM(Value)) {
					// A requested hash algorithm that differs from the client's current one is
					// applied only when AllowHashAlgOverride is true; otherwise the call ends on
					// the error path with code 0x100008. A matching algorithm passes either way.
					int HashAlg = AlgorithmMapper._F9(Value);
					if (Client.HashAlgorithm != HashAlg) {
						if (AllowHashAlgOverride) {
							Client.HashAlgorithm = HashAlg;
						} else {
							ErrorUtils._iGc(0x100008, "Invalid virtual timestamp settings (failed to override hash algorithm)");
						}
					}
				}
				
				// Unlike the two settings above, these two always overwrite the client: only the
				// text "true" yields true, so an absent or other value sets the property to false.
				Value = UrlHelper._0v("includecerts", "");
				Client.IncludeCertificates = SBStrUtils.__Global.StringEquals(Value, "true", true);
				Value = UrlHelper._0v("hashonly", "");
				Client.HashOnlyNeeded = SBStrUtils.__Global.StringEquals(Value, "true", true);
			} finally {
				{
					// The helper goes through an object temporary because a ref argument must have
					// exactly the parameter's type; the result is cast back afterwards.
					object tmp = UrlHelper;
					ErrorUtils._0RA(ref tmp);
					UrlHelper = (VirtualTspSettings)tmp;	
				}
			}
		}
		
		/// <summary>
		/// True when every bit set in Flags is also set in TargetFlag; for example Flags 0x05 with
		/// TargetFlag 0x07 gives true, and Flags 0 gives true for any target.
		/// </summary>
		internal static bool IsFlagSubset(int Flags, int TargetFlag) {
			bool result = (Flags & TargetFlag) == Flags;
			return result;
		}
		
		/// <summary>
		/// Adds or clears the given bits in Extensions.Included and leaves every other bit as it
		/// was; for example Included 0x06 with Flag 0x02 and Include false gives 0x04.
		/// </summary>
		internal static void SetExtensionIncluded(TElCertificateExtensions Extensions, int Flag, bool Include) {
			if (Include) {
				Extensions.Included = Extensions.Included | Flag;
			} else {
				Extensions.Included = Extensions.Included & ~Flag;
			}
		}
		
		/// <summary>
		/// Same test as IsFlagSubset: true only when Flags has no bit outside TargetFlag.
		/// </summary>
		internal static bool IsMaskSet(int Flags, int TargetFlag) {
			bool result = (Flags & TargetFlag) == Flags;
			return result;
		}
		
		/// <summary>
		/// Same test again; Flags 0x03 with TargetFlag 0x01 gives false, because bit 0x02 is
		/// missing from the target.
		/// </summary>
		internal static bool HasAllFlags(int Flags, int TargetFlag) {
			bool result = (Flags & TargetFlag) == Flags;
			return result;
		}
		
		/// <summary>
		/// The first check avoids the lock once setup is done; the second, inside the lock, stops
		/// two threads that both saw false from registering twice.
		/// </summary>
		internal static void EnsureSecurityHandlersRegistered() {
			if (SecurityInitialized) {
				return;
			}
			
			SBUtils.__Global.AcquireGlobalLock();
			try {
				if (SecurityInitialized) {
					return;
				}
				
				SBPDF.__Global.Initialize();
				SBPDFSecurity.__Global.Initialize();
				SBPAdES.__Global.Initialize();
				// Unregistering the three handlers first keeps the registrations below from adding
				// duplicates if they are already present. An exception from this step is passed to
				// DefaultExceptionHandler and rethrown only when that handler returns true.
				try {
					SBPDF.__Global.UnregisterSecurityHandler(TElPDFPasswordSecurityHandler.MetaClass.Instance);
					SBPDF.__Global.UnregisterSecurityHandler(TElPDFPublicKeySecurityHandler.MetaClass.Instance);
					SBPDF.__Global.UnregisterSecurityHandler(TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance);	
				}
				catch (Exception E) {
					if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) {
						throw;
					}
				}
				
				// Registers the advanced public-key handler first, then the password handler, then
				// the public-key handler.
				SBPDF.__Global.RegisterSecurityHandler(TElPDFAdvancedPublicKeySecurityHandler.MetaClass.Instance);
				SBPDF.__Global.RegisterSecurityHandler(TElPDFPasswordSecurityHandler.MetaClass.Instance);
				SBPDF.__Global.RegisterSecurityHandler(TElPDFPublicKeySecurityHandler.MetaClass.Instance);
				
				// Set only after every registration has returned, so an exception leaves the flag
				// false and the next call repeats the whole setup.
				SecurityInitialized = true;
			} finally {
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}
		
		/// <summary>
		/// Splits a name such as "Certs[3]" into the part before '[' (returned in NonIndexed) and
		/// the number between the brackets (returned in PropIndex). With 0-based positions, '[' is
		/// at 5 and ']' at 7, so the substring starts at 6 with length 7 - 5 - 1 = 1, giving "3".
		/// </summary>
		internal static void ParsePropertyIndex(string Name, int Bound, ref int PropIndex, ref string NonIndexed) {
			int LPos = SBStrUtils.__Global.StringIndexOf(Name, '[');
			int RPos = SBStrUtils.__Global.StringIndexOf(Name, ']');
			if (LPos >= 0 && RPos >= 0 && RPos > LPos) {
				NonIndexed = SBStrUtils.__Global.StringRemove(Name, LPos);
				try {
					// Text between the brackets that cannot be converted goes to the error path
					// with code 0x100004.
					PropIndex = ErrorUtils._aSb(SBStrUtils.__Global.StringSubstring(Name, LPos + 1, RPos - LPos - 1));
				} catch (Exception) {
					ErrorUtils._iGc(0x100004, "Invalid property name");
				}
				// An index equal to or above Bound also goes to the error path, so for Bound 3 the
				// accepted values stop at 2.
				if (PropIndex >= Bound) {
					ErrorUtils._iGc(0x100004, "Property index out of bound");
				}
			} else {
				ErrorUtils._iGc(0x100004, "Invalid property name");
			}
		}
		
		/// <summary>
		/// Maps an exception to a numeric code: the library's own exception types supply their
		/// stored code, and any other exception yields 0.
		/// </summary>
		internal static int GetErrorCode(Exception E)  {
			int result;
			if (E is BlackboxException) {
				result = ((E as BlackboxException))._iSb();
			} else if (E is ESecureBlackboxError) {
				result = ((E as ESecureBlackboxError)).ErrorCode;
			} else {
				result = 0;
			}
			
			return result;
		}
		
		/// <summary>
		/// Returns the runtime type's full name, such as System.InvalidOperationException; for null
		/// it returns _MbC().
		/// </summary>
		internal static string GetExceptionTypeName(Exception E)  {
			string result;
			if (E == null) {
				result = ErrorUtils._MbC();
			} else {
				result = E.GetType().FullName;
			}
			
			return result;
		}
		
		/// <summary>
		/// Gives "[TypeName] message". E must not be null, because E.Message is read directly.
		/// </summary>
		internal static string FormatExceptionMessage(Exception E)  {
			string result = "[" + GetExceptionTypeName(E) + "] " + E.Message;
			return result;
		}
		
		/// <summary>
		/// Like FormatExceptionMessage, but appends the error code twice, once through _OJ and once
		/// through _I3B as hex after "0x". The width argument passed here is 5, not the 8 used in
		/// FormatErrorMessage.
		/// </summary>
		internal static string FormatSecureBlackboxExceptionMessage(ESecureBlackboxError E) {
			string result = "[" + GetExceptionTypeName(E) + "] " + E.Message
				+ " (" + ErrorUtils._OJ(E.ErrorCode) + "/0x"
				+ ErrorUtils._I3B(E.ErrorCode, 5) + ")";
			return result;
		}
		
		/// <summary>
		/// Builds the text in two parts: ErrorText, with the code appended unless ErrorCode is 0,
		/// and then, if E is given, a description of the exception.
		/// </summary>
		internal static string FormatErrorMessage(int ErrorCode, string ErrorText, Exception E)  {
			string result;
			if (ErrorCode == 0) {
				result = ErrorText;
			} else {
				result = ErrorText + " (" + ErrorUtils._OJ(ErrorCode) + "/0x"
					+ ErrorUtils._I3B(ErrorCode, 8) + ")";
			}
			
			// Without an exception, the result is just the first part; for example code 0 with
			// "Failed" gives "Failed".
			if (E == null) {
				return result;
			}
			
			// CRLF goes between the two parts only when the _bM check on the text built so far
			// does not hold.
			if (!ErrorUtils._bM(result)) {
				result += "\r\n";
			}
			
			// Library errors use the variant that also shows their own error code; all other
			// exceptions get type name and message only.
			if (E is ESecureBlackboxError) {
				result += FormatSecureBlackboxExceptionMessage(E as ESecureBlackboxError);
			} else {
				result += FormatExceptionMessage(E);
			}
			
			return result;
		}
		
		/// <summary>
		/// Uses the same double-checked pattern as EnsureSecurityHandlersRegistered, but with its
		/// own flag, so MIME setup and PDF setup run independently.
		/// </summary>
		internal static void EnsureMimeInitialized() {
			if (MimeInitialized) {
				return;
			}

			SBUtils.__Global.AcquireGlobalLock();
			try {
				if (MimeInitialized) {
					return;
				}
				
				SBMIME.__Global.Initialize();
				SBSMIMECore.__Global.Initialize();
				
				MimeInitialized = true;
			} finally {
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}
		
		/// <summary>
		/// Path.GetExtension returns the extension with its leading dot, for example ".png" for
		/// "photo.png"; when a dot is present, the value is passed through _HAB starting after it,
		/// so callers compare plain names such as "png".
		/// </summary>
		internal static string GetFileExtension(string path)  {
			string result = Path.GetExtension(path);
			if (SBStrUtils.__Global.StringStartsWith(result, new string('.', 1))) {
				result = ErrorUtils._HAB(result, 1 + ErrorUtils._itc());
			}
			
			return result;
		}
		
		/// <summary>
		/// Integer encoding codes: 1 is 8bit, 2 base64, 3 quoted-printable; every other value,
		/// including 0 and negatives, means auto-detect.
		/// </summary>
		internal static TElHeaderEncoding EncodingToHeaderEncoding(int Encoding) {
			TElHeaderEncoding result;
			switch (Encoding) {
				case 1:
					result = TElHeaderEncoding.he8bit;
				break;
				case 2:
					result = TElHeaderEncoding.heBase64;
				break;
				case 3:
					result = TElHeaderEncoding.heQuotedPrintable;
				break;
				default:
					result = TElHeaderEncoding.heAutoDetect;
				break;
			}
			
			return result;
		}
		
		/// <summary>
		/// Uses the same codes as EncodingToHeaderEncoding; codes outside 1 to 3 give _MbC()
		/// instead of a name.
		/// </summary>
		internal static string EncodingToString(int Encoding)  {
			string result;
			switch (Encoding) {
				case 1:
					result = "8bit";
				break;
				case 2:
					result = "base64";
				break;
				case 3:
					result = "quoted-printable";
				break;
				default:
					result = ErrorUtils._MbC();
				break;
			}
			
			return result;
		}
		
		/// <summary>
		/// Priority scale 0 to 4 with 2 as normal; 2 and any out-of-range value, such as -1 or 7,
		/// map to normal.
		/// </summary>
		internal static SBMIME.TElMIMEMessagePriority IntToPriority(int Value) {
			SBMIME.TElMIMEMessagePriority result;
			switch (Value) {
				case 0:
					result = SBMIME.TElMIMEMessagePriority.mpLowest;
					break;
				case 1:
					result = SBMIME.TElMIMEMessagePriority.mpLow;
					break;
				case 3:
					result = SBMIME.TElMIMEMessagePriority.mpHigh;
					break;
				case 4:
					result = SBMIME.TElMIMEMessagePriority.mpHighest;
					break;
				default:
					result = SBMIME.TElMIMEMessagePriority.mpNormal;
					break;
			}
			
			return result;
		}
		
		/// <summary>
		/// Null gives length 0, and any string shorter than 2 is rejected, so a lone '"' is not
		/// treated as both the opening and the closing quote; for example "\"\"" gives true.
		/// </summary>
		internal static bool IsQuotedString(string Source) {
			int Len;
			bool result = false;
			
			Len = Source != null ? Source.Length : 0;
			if (Len < 2) {
				return result;
			}
			
			// Checks the first character (at _itc()) and the last (at Len - _hWA()); both must be
			// a double quote.
			if (Source[ErrorUtils._itc()] != '"') {
				return result;
			} else {
				if (Source[Len - ErrorUtils._hWA()] != '"') {
					return result;
				}
				
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Same structure as IsQuotedString, using '&lt;' and '&gt;'; "&lt;id&gt;" gives true and
		/// "&lt;" gives false because of the length check.
		/// </summary>
		internal static bool IsAngleBracketed(string Source) {
			int Len;
			bool result = false;
			
			Len = Source != null ? Source.Length : 0;
			if (Len < 2) {
				return result;
			}
			
			if (Source[ErrorUtils._itc()] != '<') {
				return result;
			} else {
				if (Source[Len - ErrorUtils._hWA()] != '>') {
					return result;
				}
				
				result = true;
			}
			
			return result;
		}
		
		/// <summary>
		/// Inverse of IntToPriority on the values 0, 1, 3 and 4; normal and any unlisted value give
		/// 2. So PriorityToInt(IntToPriority(7)) returns 2, not 7.
		/// </summary>
		internal static int PriorityToInt(SBMIME.TElMIMEMessagePriority Value) {
			int result;
			
			switch (Value) {
				case SBMIME.TElMIMEMessagePriority.mpLowest:
					result = 0;
					break;
				case SBMIME.TElMIMEMessagePriority.mpLow:
					result = 1;
					break;
				case SBMIME.TElMIMEMessagePriority.mpHigh:
					result = 3;
					break;
				case SBMIME.TElMIMEMessagePriority.mpHighest:
					result = 4;
					break;
				default:
					result = 2;
					break;
			}
			
			return result;
		}
		
		/// <summary>
		/// Strings that are null, shorter than 2, or not wrapped in double quotes come back
		/// unchanged. Otherwise Len - 2 characters are taken after the first quote, so a
		/// 5-character quoted "abc" yields the 3-character abc.
		/// </summary>
		internal static string UnquoteString(string Source) {
			int Len;
			string result;
			Len = Source != null ? Source.Length : 0;
			if (Len < 2) {
				result = Source;
				return result;
			}
			if (Source[ErrorUtils._itc()] != '"' || Source[Len - ErrorUtils._hWA()] != '"') {
				result = Source;
				return result;
			}
			
			result = ErrorUtils._uPA(Source, ErrorUtils._itc() + 1, Len - 2);
			
			return result;
		}
		
		/// <summary>
		/// Same steps as UnquoteString with '&lt;' and '&gt;': a 5-character bracketed
		/// "&lt;abc&gt;" yields abc, and unbracketed text comes back unchanged.
		/// </summary>
		internal static string UnbracketString(string Source) {
			int Len;
			string result;
			
			Len = Source != null ? Source.Length : 0;
			if (Len < 2) {
				result = Source;
				return result;
			}
			
			if (Source[ErrorUtils._itc()] != '<' || Source[Len - ErrorUtils._hWA()] != '>') {
				result = Source;
				return result;
			}
			
			result = ErrorUtils._uPA(Source, ErrorUtils._itc() + 1, Len - 2);
			
			return result;
		}
		
		/// <summary>
		/// Parses an RFC 822 date into universal time and formats it with _KrA. Text that fails to
		/// parse gives _MbC() rather than an exception.
		/// </summary>
		internal static string RfcDateToUtcString(string Date)  {
			string result;
			DateTime Value = SBDateUtils.__Global.EmptyDateTime();
			if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(Date, ref Value)) {
				result = ErrorUtils._KrA(Value);
			} else {
				result = ErrorUtils._MbC();
			}
			
			return result;
		}
		
		/// <summary>
		/// Chooses the part's MIME type in three branches, going only by the code: FileName
		/// supplies the subtype, Path supplies the type, and Target is the file name whose
		/// extension is the fallback.
		/// </summary>
		internal static void SetImageContentType(RemoteFile Attachment, TElMessagePart Part) {
			// First branch, taken when the _bM check on FileName does not hold: the type is Path,
			// or "image" when Path is blank by _bM, and the subtype is FileName.
			if (!ErrorUtils._bM(Attachment.FileName)) {
				if (ErrorUtils._bM(Attachment.Path)) {
					Part.SetContentType("image", false);
				} else {
					Part.SetContentType(Attachment.Path, false);
				}

				Part.SetContentSubtype(Attachment.FileName, false);
				return;
			}
			
			// Second branch: a Path other than "image" is used as the type on its own, with no
			// subtype set; Path "image" is also used as-is when Target is blank by _bM.
			if (!ErrorUtils._bM(Attachment.Path) && (!SBStrUtils.__Global.StringEquals(Attachment.Path, "image", true) || ErrorUtils._bM(Attachment.Target))) {
				Part.SetContentType(Attachment.Path, false);
				return;
			}
						
			string ext = GetFileExtension(Attachment.Target);
			
			// A Target with no extension falls back to application/octet-stream.
			if (ErrorUtils._bM(ext)) {
				Part.SetContentType("application", false);
				Part.SetContentSubtype("octet-stream", false);
				return;
			}
			
			// "jpg" is renamed because the registered image subtype is jpeg; for example a Target
			// of "a.jpg" gives image/jpeg, while "a.png" gives image/png.
			if (SBStrUtils.__Global.StringEquals(ext, "jpg")) {
				ext = "jpeg";
			}
						
			Part.SetContentType("image", false);
			Part.SetContentSubtype(ext, false);
		}
		
		/// <summary>
		/// True when Field matches any of the twelve names listed, such as "Message-ID" or
		/// "X-Priority"; any other name, for example "From", gives false. The list is rebuilt on
		/// every call.
		/// </summary>
		internal static bool IsStandardHeaderName(string Field) {
			string[] ExtraFields = {"Comments", "Date", "Disposition-Notification-To", "In-Reply-To", "Keywords", "Message-ID", "References", "Return-Path", "Return-Receipt-To", "Subject", "X-Mailer", "X-Priority"};
			
			bool result = true;
			for (int idx = 0; idx < ExtraFields.Length; ++idx) {
				if (SBStrUtils.__Global.StringEquals(Field, ExtraFields[idx], true)) {
					return result;	
				}
			}
			
			result = false;	
			return result;
		}
		
		/// <summary>
		/// Code 1 is individual, 2 commercial; any other value gives unknown.
		/// </summary>
		internal static TSBAuthenticodeStatementType GetAuthenticodeStatementType(int Value) {
			TSBAuthenticodeStatementType result;
			switch (Value) {
				case 1:
					result = TSBAuthenticodeStatementType.acsIndividual;
					break;
				case 2:
					result = TSBAuthenticodeStatementType.acsCommercial;
					break;
				default:
					result = TSBAuthenticodeStatementType.acsUnknown;
					break;	
			}
			
			return result;
		}
		
		/// <summary>
		/// Only code 1 selects legacy; every other value, including 0, selects trusted.
		/// </summary>
		internal static TSBAuthenticodeTimestampType GetAutheticodeTimestampType(int Value) {
			TSBAuthenticodeTimestampType result;
			switch (Value) {
				case 1:
					result = TSBAuthenticodeTimestampType.actLegacy;
					break;
				default:
					result = TSBAuthenticodeTimestampType.actTrusted;
					break;	
			}
			return result;
		}
		
		/// <summary>
		/// Maps validity codes 1 to 5 onto result codes 0, 2, 4, 3 and 2, so codes 2 and 5 share
		/// result 2; any other code gives 1.
		/// </summary>
		internal static int ValidityToValidationResult(TSBAuthenticodeValidity Value) {
			int result;
			switch ((int)Value) {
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
		/// Legacy gives 1, trusted 2, anything else 0. Because GetAutheticodeTimestampType turns 0
		/// into trusted, a round trip starting from 0 ends at 2.
		/// </summary>
		internal static int AuthenticodeTimestampTypeToInt(TSBAuthenticodeTimestampType Value) {
			int result;
			switch (Value) {
				case TSBAuthenticodeTimestampType.actLegacy:
					result = 1;
					break;
				case TSBAuthenticodeTimestampType.actTrusted:
					result = 2;
					break;
				default:
					result = 0;
					break;
			}
			
			return result;
		}
		
		/// <summary>
		/// Text containing a dot, such as "2.16.76.1.7.1.11.1", is converted from dotted form into
		/// encoded identifier bytes by StrToOID; text without a dot is handed to _rtc instead.
		/// </summary>
		internal static byte[] ToOidBytes(string OID)  {
			byte[] result;
			if (ErrorUtils._NPA(OID, new string('.', 1)) < 0) {
				result = ErrorUtils._rtc(OID);
			} else {
				result = SBStrUtils.__Global.StrToOID(OID);
			}
			
			return result;
		}
		
		/// <summary>
		/// Text starting with the 7-character "base64:" prefix has the part after the prefix
		/// Base64-decoded; the 7 in the offset is the prefix length. Any other text goes to _rtc
		/// instead.
		/// </summary>
		internal static byte[] DecodeBase64Prefixed(string s)  {
			byte[] result;
			if (!SBStrUtils.__Global.StringStartsWith(s, "base64:", true)) {
				result = ErrorUtils._rtc(s);
			} else {
				string temp = ErrorUtils._HAB(s, 7 + ErrorUtils._itc());
				result = SBEncoding.__Global.Base64DecodeArray(temp);
			}
			
			return result;
		}
		
		/// <summary>
		/// Reorders bits from the input layout into the Flag* layout: 0x01 stays 0x01 (Answered),
		/// 0x04 becomes 0x02 (Deleted), 0x10 becomes 0x04 (Draft), 0x02 becomes 0x08 (Flagged),
		/// 0x40 becomes 0x10 (Recent), and 0x08 becomes 0x20 (Seen). For example 0x06 gives 0x0A.
		/// Input bits 0x20 and 0x80 are dropped.
		/// </summary>
		internal static int ConvertFlagsToInt(short uses)  {
			int result = 0;
			if ((uses & 0x0001) > 0) {
				result |= 0x0001;
			}
			if ((uses & 0x0004) > 0) {
				result |= 0x0002;
			}
			// FlagRecent is used here only as the bit value 0x10 of the input layout.
			if ((uses & FlagRecent) > 0) {
				result |= 0x0004;
			}
			if ((uses & 0x0002) > 0) {
				result |= 0x0008;
			}
			if ((uses & 0x0040) > 0) {
				result |= FlagRecent;
			}
			if ((uses & 0x0008) > 0) {
				result |= 0x0020;
			}
			
			return result;
		}
		
		/// <summary>
		/// Exact inverse of ConvertFlagsToInt on the six Flag* bits; for example 0x0A gives 0x06
		/// again. Bits above 0x20 are dropped.
		/// </summary>
		internal static short ConvertFlagsToShort(int uses)  {
			short result = (short)0;
			if ((uses & 0x0001) > 0) {
				result |= 0x0001;
			}
			if ((uses & 0x0002) > 0) {
				result |= 0x0004;
			}
			if ((uses & 0x0004) > 0) {
				result |= FlagRecent;
			}
			if ((uses & 0x0008) > 0) {
				result |= 0x0002;
			}
			if ((uses & 0x0010) > 0) {
				result |= 0x0040;
			}
			if ((uses & 0x0020) > 0) {
				result |= 0x0008;
			}
			return result;
		}
		
		/// <summary>
		/// Gives _MbC() for null or for an entry where both parts fail the _bM check. With no alias
		/// it gives the bare address; otherwise it gives "Alias" in quotes followed by the address
		/// in angle brackets.
		/// </summary>
		internal static string FormatMailAddress(TElMailAddress Source) {
			if (Source == null || (ErrorUtils._bM(Source.Alias) && ErrorUtils._bM(Source.Address))) {
				return ErrorUtils._MbC();
			}
			if (ErrorUtils._bM(Source.Alias)) {
				return Source.Address;
			}
			
			return "\"" + Source.Alias + "\" <" + Source.Address + ">";
		}
		
		/// <summary>
		/// Produces "\"Name\": member, member;". Delim collects the formatted members rather than
		/// holding a separator, and a group with no members gives "\"Name\": ;".
		/// </summary>
		internal static string FormatMailGroup(TElMailAddressGroup Source) {
			string Delim;
			string Result;
			int I;
			
			if (Source == null) {
				return ErrorUtils._MbC();
			}
			
			Result = "\"" + Source.Name + "\": ";
			Delim = ErrorUtils._MbC();
			
			for (I = 0; I < Source.AddressesCount; ++I) {
				string Addr = FormatMailAddress(Source[I]);
				// The ", " separator depends on the text collected so far, so the first member is
				// not preceded by a comma.
				if (!ErrorUtils._bM(Delim)) {
					Delim += ", ";
				}
				
				Delim += Addr;
			}
			
			Result = Result + Delim + ";";
			return Result;
		}
		
		/// <summary>
		/// Lists every group before every single address, joined by ", ", whatever order they were
		/// added in. A null list, or one with no addresses and no groups, gives _MbC().
		/// </summary>
		internal static string FormatMailAddresses(TElMailAddressList Source) {
			int I;
			string Result;
			
			Result = ErrorUtils._MbC();
			if (Source == null || (Source.Count == 0 && Source.GroupsCount == 0)) {
				return Result;
			}
			
			for (I = 0; I < Source.GroupsCount; ++I) {
				string Addr = FormatMailGroup(Source.GetGroup(I));
				if (!ErrorUtils._bM(Result)) {
					Result += ", ";
				}
				
				Result += Addr;
			}

			for (I = 0; I < Source.Count; ++I) {
				string Addr = FormatMailAddress(Source.GetAddress(I));
				if (!ErrorUtils._bM(Result)) {
					Result += ", ";
				}
				
				Result += Addr;
			}
			
			return Result;
		}
		
		/// <summary>
		/// Appends each parameter as "; name=value" after the field value; for example Value
		/// text/plain with charset=utf-8 gives "text/plain; charset=utf-8". Parameter values are
		/// not quoted here.
		/// </summary>
		internal static string FormatHeaderField(TElMessageHeaderField Source) {
			int I;
			string Result;
			
			Result = ErrorUtils._MbC();
			if (Source == null) {
				return Result;
			}
				
			Result = Source.Value;
			if (Source.ParamsCount == 0) {
				return Result;
			}
			
			for (I = 0; I < Source.ParamsCount; ++I) {
				string ParamName = Source.GetParamName(I);
				string ParamValue = Source.GetParamValue(I);
				
				// When the field value does not pass the _bM check, no "; " comes before the first
				// parameter.
				if (!ErrorUtils._bM(Result)) {
					Result += "; ";
				}
				
				Result = Result + ParamName + "=" + ParamValue;
			}

			return Result;
		}
				
		/// <summary>
		/// Builds an IMAP SEARCH key string. The set-flag keys come first, in the fixed order
		/// ANSWERED, DELETED, DRAFT, FLAGGED, RECENT, SEEN, followed by the UN- forms for the unset
		/// flags, and then SearchString. For example SetFlags 0x28, UnsetFlags 0x02 and
		/// SearchString "SUBJECT x" give "FLAGGED SEEN UNDELETED SUBJECT x".
		/// </summary>
		internal static string BuildSearchCriteria(string SearchString, int SetFlags, int UnsetFlags)  {
			string Result, Delim;
			
			Result = ErrorUtils._MbC();
			Delim = ErrorUtils._MbC();
			
			if ((SetFlags & FlagAnswered) != 0) {
				// Assigned rather than appended, because ANSWERED is the first key checked.
				Result = "ANSWERED";
				Delim = new string(' ', 1);
			}
			
			if ((SetFlags & FlagDeleted) != 0) {
				Result = Result + Delim + "DELETED";
				Delim = new string(' ', 1);
			}
			
			if ((SetFlags & FlagDraft) != 0) {
				Result = Result + Delim + "DRAFT";
				Delim = new string(' ', 1);
			}
			
			if ((SetFlags & FlagFlagged) != 0) {
				Result = Result + Delim + "FLAGGED";
				Delim = new string(' ', 1);
			}
			
			if ((SetFlags & FlagRecent) != 0) {
				Result = Result + Delim + "RECENT";
				Delim = new string(' ', 1);
			}

			if ((SetFlags & FlagSeen) != 0) {
				Result = Result + Delim + "SEEN";
				Delim = new string(' ', 1);
			}
			
			if ((UnsetFlags & FlagAnswered) != 0) {
				Result = Result + Delim + "UNANSWERED";
				Delim = new string(' ', 1);
			}
			
			if ((UnsetFlags & FlagDeleted) != 0) {
				Result = Result + Delim + "UNDELETED";
				Delim = new string(' ', 1);
			}

			if ((UnsetFlags & FlagDraft) != 0) {
				Result = Result + Delim + "UNDRAFT";
				Delim = new string(' ', 1);
			}

			if ((UnsetFlags & FlagFlagged) != 0) {
				Result = Result + Delim + "UNFLAGGED";
				Delim = new string(' ', 1);
			}

			// No UN- key is produced for the Recent bit of UnsetFlags.
			if ((UnsetFlags & FlagSeen) != 0) {
				Result = Result + Delim + "UNSEEN";
				Delim = new string(' ', 1);
			}

			// When no flag key was added, the result is SearchString alone, or "ALL" when that too
			// fails the _bM check, so the criteria never end up with no search key.
			if (ErrorUtils._bM(Result)) {
				if (ErrorUtils._bM(SearchString)) {
					Result = "ALL";
				} else {
					Result = SearchString;
				}
			} else {
				if (!ErrorUtils._bM(SearchString)) {
					Result += " " + SearchString;
				}
			}			
			return Result;
		}
		
		/// <summary>
		/// A null or empty array gives false; otherwise the array is scanned in order and the scan
		/// stops at the first match, ignoring case.
		/// </summary>
		internal static bool ContainsIgnoreCase(string[] Array, string S) {
			bool Result = false;
			
			if (Array == null || Array.Length == 0) {
				return Result;
			}
			for (int I = 0; I < Array.Length; I++) {
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(Array[I], S)) {
					Result = true;
					return Result;
				}
			}
			
			return Result;
		}
		
		/// <summary>
		/// Sizes NativeAttrs to Coll.Count before the loop, so that the indexed writes have slots.
		/// Each entry becomes one attribute holding a single value, with the Algorithm text
		/// converted to an identifier. A null Coll leaves NativeAttrs untouched.
		/// </summary>
		internal static void CopyAttributes(SignatureAttributeList Coll, TElPKCS7Attributes NativeAttrs)  {
			if (Coll != null) {
				NativeAttrs.Count = Coll.Count;
				for (int I = 0; I < Coll.Count; ++I) {
					NativeAttrs[I] = SBStrUtils.__Global.StrToOID(Coll.GetAttribute(I).Algorithm);
					byte[] Temp;
					// With a nonzero KeySize, the stored value is built by FormatAttributeValue
					// from KeySize and Signature; with KeySize 0, the Signature bytes are stored
					// as they are.
					if (Coll.GetAttribute(I).KeySize != 0) {
						Temp = SBASN1Tree.__Global.FormatAttributeValue(Coll.GetAttribute(I).KeySize, Coll.GetAttribute(I).Signature);
					} else {
						Temp = Coll.GetAttribute(I).Signature;
					}
					NativeAttrs.get_Values(I).Add(Temp);
				}
			}
		}

		/// <summary>
		/// Flattens the attributes: each value becomes its own Signature2 entry, so an attribute
		/// holding two values produces two entries that share one Algorithm string. Coll is not
		/// cleared first, so new entries follow any that are already there.
		/// </summary>
		internal static void CopyAttributesBack(TElPKCS7Attributes NativeAttrs, SignatureAttributeList Coll)  {
			Signature2 Attr;
			for (int I = 0; I < NativeAttrs.Count; ++I) {
				for (int J = 0; J < NativeAttrs.get_Values(I).Count; ++J) {
					Attr = new Signature2();
					Attr.Algorithm = SBStrUtils.__Global.OIDToStr(NativeAttrs[I]);
					Attr.Signature = SBBufferUtils.__Global.CloneArray(NativeAttrs.get_Values(I)[J]);
					Coll._XBB(Attr);
				}
			}
		}
		
		/// <summary>
		/// CultureInfo.InvariantCulture is read-only, and setting its NumberFormat would throw
		/// InvalidOperationException, so a clone is changed instead. The clone pins '.' as the
		/// decimal separator for all later formatting through DecimalCulture.
		/// </summary>
		internal static void InitializeCulture() {
			DecimalCulture = System.Globalization.CultureInfo.InvariantCulture.Clone()
			as System.Globalization.CultureInfo;
			DecimalCulture.NumberFormat.NumberDecimalSeparator = new string('.', 1);
		}
		
		/// <summary>
		/// Returns the text between the first '(' and the first ')', for example "detail" from
		/// "Name (detail)". When either character is missing the result is empty, and any exception
		/// during the lookups or the cut also gives an empty string instead of being passed on.
		/// </summary>
		internal static string ExtractParenthesizedText(string s)  {
			try {
				int p = ErrorUtils._NPA(s, new string('(', 1));
				int lp = ErrorUtils._NPA(s, new string(')', 1));
				if (p >= ErrorUtils._itc() && lp >= ErrorUtils._itc()) {
					return ErrorUtils._uPA(s, p + 1, lp - p - 1);
				} else {
					return "";
				}
			} catch (Exception) {
				return "";
			}
		}
	}
}
