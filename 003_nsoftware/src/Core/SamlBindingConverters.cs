// Moved unchanged from Core/ca29308124e7dc358431d975c48a2921815c5baf88e114387f120bcde773951d_0.output.cs, which
// stays out of the build: the converters the SAML reader/writer engines call. Left there: the SP/IdP session-stage
// and signature-policy converters (SBSAMLServiceProvider/SBSAMLIdentityProvider/SBXMLSAMLCommon are not built).
using SBXMLSAMLCore;
using SBStringList;

namespace Core {
	/// <summary>
	/// Converts between the toolkit's SAML enums and the plain integer and short codes callers use,
	/// raising coded errors on values outside each mapping.
	/// </summary>
	public partial class SamlBindingConverters {
		/// <summary>
		/// Accepts a comma- or semicolon-separated list such as "post,-soap", case-insensitively.
		/// Names are applied in order, so a later "-X" clears a flag an earlier "X" set:
		/// "SOAP;-SOAP;POST" gives 16.
		/// </summary>
		public static short ParseBindingNames(string names) {
			short flags = (short) 0;
			string text = SBStrUtils.__Global.StringReplace(names, ",", ";");
			text = SBStrUtils.__Global.StringToUpper(text);
			string[] parts = SBStrUtils.__Global.StringSplit(text, ';', true);
			// A null split result means no names, so no flags are set.
			if (parts == null) {
				return flags;
			}
			foreach (string item in parts) {
				string part = item;
				int first = ValueUtilities.Zero();
				// A leading '-' clears the flag, and a leading '+' or no sign sets it. The sign is
				// stripped before matching the name.
				bool enable = part[first] != '-';
				if (part[first] == '-' || part[first] == '+') {
					part = SBStrUtils.__Global.StringRemove(part, first, 1);
				}
				short flag;
				switch (part) {
				case "SOAP":
					flag = 2;
					break;
				case "PAOS":
					flag = 4;
					break;
				case "REDIRECT":
					flag = 8;
					break;
				case "POST":
					flag = 16;
					break;
				case "ARTIFACT":
					flag = 32;
					break;
				// An unknown name raises an error. The flag stays 0 and the loop skips it only if
				// the throw helper returns.
				default:
					flag = 0;
					ValueUtilities.ThrowWithCode(30408705, "Invalid binding name: " + part);
					break;
				}
				if (flag == 0) {
					continue;
				}
				if (enable) {
					flags = (short)(flags | flag);
				} else {
					flags = (short)(flags & ~flag);
				}
			}
			return flags;
		}

		/// <summary>
		/// Builds a signed list of every binding, in fixed order, with '+' for set flags and '-'
		/// for clear ones. For 24 (8|16) it gives "-SOAP,-PAOS,+Redirect,+POST,-Artifact", which
		/// ParseBindingNames reads back to the same value.
		/// </summary>
		public static string FormatBindingNames(short flags) {
			string result = ValueUtilities.Empty();
			result = result + new string(FlagChar(2, flags), 1) + "SOAP,";
			result = result + new string(FlagChar(4, flags), 1) + "PAOS,";
			result = result + new string(FlagChar(8, flags), 1) + "Redirect,";
			result = result + new string(FlagChar(16, flags), 1) + "POST,";
			result = result + new string(FlagChar(32, flags), 1) + "Artifact,";
			int length = result != null ? result.Length : 0;
			// Drops the trailing comma left by the last append.
			if (length > 0) {
				result = ValueUtilities.SubstringSafe(result, ValueUtilities.Zero(), length - 1);
			}
			return result;
		}

		/// <summary>
		/// Maps a single binding name, case-insensitively, to its flag bit. Unknown names raise an
		/// error; 1 is returned only if the throw helper returns.
		/// </summary>
		public static short BindingNameToFlag(string name) {
			name = SBStrUtils.__Global.StringToUpper(name);
			short result;
			if (name == "SOAP") {
				result = (short) 2;
			} else if (name == "PAOS") {
				result = (short) 4;
			} else if (name == "REDIRECT") {
				result = (short) 8;
			} else if (name == "POST") {
				result = (short) 16;
			} else if (name == "ARTIFACT") {
				result = (short) 32;
			} else {
				result = (short) 1;
				ValueUtilities.ThrowWithCode(30408705, "Invalid SAML binding type: " + name);
			}
			return result;
		}

		/// <summary>
		/// Index 0 maps to 1, a flag with no name in the parser or formatter. Indexes 1 to 5 map to
		/// the named bits 2 to 32, so the flag is 1 shifted left by the index.
		/// </summary>
		public static short BindingIndexToFlag(int index) {
			short result;
			if (index == 0) {
				result = (short) 1;
			} else if (index == 1) {
				result = (short) 2;
			} else if (index == 2) {
				result = (short) 4;
			} else if (index == 3) {
				result = (short) 8;
			} else if (index == 4) {
				result = (short) 16;
			} else if (index == 5) {
				result = (short) 32;
			} else {
				result = (short) 1;
				ValueUtilities.ThrowWithCode(30408706, "Invalid SAML binding type: " + ValueUtilities.IntToString(index));
			}
			return result;
		}

		/// <summary>
		/// This is the inverse of BindingIndexToFlag and accepts only a single bit, so a combined
		/// value such as 24 raises an error.
		/// </summary>
		public static int BindingFlagToIndex(short flag) {
			int result;
			if (flag == 1) {
				result = 0;
			} else if (flag == 2) {
				result = 1;
			} else if (flag == 4) {
				result = 2;
			} else if (flag == 8) {
				result = 3;
			} else if (flag == 16) {
				result = 4;
			} else if (flag == 32) {
				result = 5;
			} else {
				result = 0;
				ValueUtilities.ThrowWithCode(30408706, "Invalid SAML binding type");
			}
			return result;
		}

		public static SBXMLSAMLBind.TSBSAMLDataType DataTypeIntToEnum(int Value) {
			SBXMLSAMLBind.TSBSAMLDataType result;
			if (Value == 0) {
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
			} else if (Value == 1) {
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
			} else if (Value == 2) {
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
			} else {
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int DataTypeEnumToInt(SBXMLSAMLBind.TSBSAMLDataType Value) {
			int result;
			if (Value == SBXMLSAMLBind.TSBSAMLDataType.sdtNone) {
				result = 0;
			} else if (Value == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest) {
				result = 1;
			} else if (Value == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse) {
				result = 2;
			} else {
				result = 0;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Range-checks a data-type code without changing it. Only 0, 1 and 2 are accepted.
		/// </summary>
		public static short DataTypeIntToShort(int value) {
			short result;
			if (value == 0) {
				result = (short) 0;
			} else if (value == 1) {
				result = (short) 1;
			} else if (value == 2) {
				result = (short) 2;
			} else {
				result = (short) 0;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int DataTypeShortToInt(short value) {
			int result;
			if (value == 0) {
				result = 0;
			} else if (value == 1) {
				result = 1;
			} else if (value == 2) {
				result = 2;
			} else {
				result = 0;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Range-checks a POST mode code, where 0 to 4 pass through unchanged. This range is wider
		/// than the two values POSTBindingModeToEnum accepts.
		/// </summary>
		public static short PostModeIntToShort(int value) {
			short result;
			if (value == 0) {
				result = (short) 0;
			} else if (value == 1) {
				result = (short) 1;
			} else if (value == 2) {
				result = (short) 2;
			} else if (value == 3) {
				result = (short) 3;
			} else if (value == 4) {
				result = (short) 4;
			} else {
				result = (short) 0;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Values outside 0 to 4 raise an error. If the throw helper returns, the result is -1,
		/// which is no valid code.
		/// </summary>
		public static int PostModeShortToInt(short value) {
			int result;
			if (value == 0) {
				result = 0;
			} else if (value == 1) {
				result = 1;
			} else if (value == 2) {
				result = 2;
			} else if (value == 3) {
				result = 3;
			} else if (value == 4) {
				result = 4;
			} else {
				result = -1;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode POSTBindingModeToEnum(int Value) {
			SBXMLSAMLBind.TSBSAMLPOSTBindingMode result;
			if (Value == 0) {
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
			} else if (Value == 1) {
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
			} else {
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int POSTBindingModeToInt(SBXMLSAMLBind.TSBSAMLPOSTBindingMode Value) {
			int result;
			if (Value == SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient) {
				result = 0;
			} else if (Value == SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer) {
				result = 1;
			} else {
				result = -1;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Splits text into lines through a string list and copies them out. The list is disposed
		/// even if assigning the text fails.
		/// </summary>
		public static string[] SplitLines(string text) {
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			string[] lines = null;
			try {
				list.Text = text;
				lines = ValueUtilities.ResizeStrings(lines, list.Count);
				for (int i = 0; i < list.Count; i++) {
					lines[i] = list[i];
				}
			} finally {
				object disposable = list;
				ValueUtilities.DisposeAndNull(ref disposable);
			}
			return lines;
		}

		public static SBXMLSAMLCore.TSBSAMLDecision DecisionIntToEnum(int Value) {
			SBXMLSAMLCore.TSBSAMLDecision result;
			if (Value == 0) {
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
			} else if (Value == 1) {
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
			} else if (Value == 2) {
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
			} else {
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int DecisionEnumToInt(SBXMLSAMLCore.TSBSAMLDecision Value) {
			int result;
			if (Value == SBXMLSAMLCore.TSBSAMLDecision.sadnPermit) {
				result = 0;
			} else if (Value == SBXMLSAMLCore.TSBSAMLDecision.sadnDeny) {
				result = 1;
			} else if (Value == SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate) {
				result = 2;
			} else {
				result = -1;
				ValueUtilities.ThrowWithCode(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Maps a digest name, case-insensitively, to its XML signature or encryption URI. Unknown
		/// names are returned unchanged when allowCustom is true; otherwise they raise an error.
		/// The result stays null if the throw helper returns.
		/// </summary>
		public static string DigestAlgorithmUri(string algorithm, bool allowCustom) {
			string uri = null;
			if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA256")) {
				uri = "http://www.w3.org/2001/04/xmlenc#sha256";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "MD5")) {
				uri = "http://www.w3.org/2001/04/xmldsig-more#md5";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA1")) {
				uri = "http://www.w3.org/2000/09/xmldsig#sha1";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA224")) {
				uri = "http://www.w3.org/2001/04/xmldsig-more#sha224";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA384")) {
				uri = "http://www.w3.org/2001/04/xmldsig-more#sha384";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA512")) {
				uri = "http://www.w3.org/2001/04/xmlenc#sha512";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "RIPEMD160")) {
				uri = "http://www.w3.org/2001/04/xmlenc#ripemd160";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "WHIRLPOOL")) {
				uri = "http://www.w3.org/2007/05/xmldsig-more#whirlpool";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA3-224")) {
				uri = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA3-256")) {
				uri = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA3-384")) {
				uri = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
			} else if (ValueUtilities.EqualsIgnoreCase(algorithm, "SHA3-512")) {
				uri = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
			} else if (allowCustom) {
				uri = algorithm;
			} else {
				ValueUtilities.ThrowWithCode(30408708, "Unsupported digest algorithm: " + algorithm);
			}
			return uri;
		}

		/// <summary>
		/// Codes are not in enum order: Unknown is 1, and Corrupted through ReferenceCorrupted are
		/// 2 to 5. Any unlisted value becomes 1, the same as Unknown, so unlisted values do not
		/// round-trip.
		/// </summary>
		public static int ConvertSignatureValidity(SBXMLSAMLCore.TSBSAMLXMLSignatureValidity Validity) {
			int result;
			switch (Validity) {
			case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvValid:
				result = 0;
				break;
			case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvCorrupted:
				result = 2;
				break;
			case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvSignerNotFound:
				result = 3;
				break;
			case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvFailure:
				result = 4;
				break;
			case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown:
				result = 1;
				break;
			case SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted:
				result = 5;
				break;
			default:
				result = 1;
				break;
			}
			return result;
		}

		/// <summary>
		/// This is the inverse of ConvertSignatureValidity. Codes outside 0 to 5 become Unknown
		/// rather than raising an error.
		/// </summary>
		public static SBXMLSAMLCore.TSBSAMLXMLSignatureValidity ConvertSignatureValidityBack(int Validity) {
			SBXMLSAMLCore.TSBSAMLXMLSignatureValidity result;
			switch (Validity) {
			case 0:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvValid;
				break;
			case 2:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvCorrupted;
				break;
			case 3:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvSignerNotFound;
				break;
			case 4:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvFailure;
				break;
			case 1:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown;
				break;
			case 5:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted;
				break;
			default:
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown;
				break;
			}
			return result;
		}

		/// <summary>
		/// Returns '+' when any bit of flag is set in flags. A negative short result from the mask
		/// would give '-', but only bits 2 to 32 are passed here.
		/// </summary>
		internal static char FlagChar(short flag, short flags) {
			char result;
			if ((flags & flag) > 0) {
				result = '+';
			} else {
				result = '-';
			}
			return result;
		}
	}
}
