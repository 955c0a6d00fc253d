/*
 * Converts PDF option values between text and numbers. Three comma-separated flag lists become bit
 * masks and back, and a PAdES extension identifier mode name becomes its enum value and back. Each
 * parser treats an empty value or "none" as 0, splits on commas, ORs one bit for each recognised
 * name and throws DT 1048580 on any other name. Each formatter joins the names of the set bits in
 * ascending bit order.
 */
namespace sbx200N
{
	#region Assembly-level Setting codecs

	public class SettingCodecs
	{
		public static int EncryptDocumentFlagsToInt(string pdfEncryptDocFlags)
		{
			// Example: "AcrobatFriendlyAcroForm,AdjustTimesToUTC" yields 1 | 2 = 3; repeating a
			// name sets the same bit again without error.
			string S = Di.xq(Di.w(pdfEncryptDocFlags));
			if (Di.N(S) || SBStrUtils.__Global.StringEquals(S, "none", true))
				return 0;

			int result = 0;
			while (true)
			{
				if (Di.N(S))
					break;
				int flagDividerPos = Di.I(S, ",");
				string flagToConvert;
				// A comma found at or after Di.g() splits off the piece before it. When there is
				// none, the remaining text is the last piece and S becomes empty, which ends the
				// loop.
				if (flagDividerPos >= Di.g())
				{
					flagToConvert = Di.w(Di.e(S, Di.g(), flagDividerPos - Di.g()));
					S = Di.w(Di.L(S, flagDividerPos + 1));
				}
				else
				{
					flagToConvert = S;
					S = "";
				}
				if (SBStrUtils.__Global.StringEquals(flagToConvert, "AcrobatFriendlyAcroForm", true))
					result |= 1;
				else if (SBStrUtils.__Global.StringEquals(flagToConvert, "AdjustTimesToUTC", true))
					result |= 2;
				else throw new DT(1048580, "Invalid value");
			}

			return result;
		}

		public static string EncryptDocumentFlagsToString(int encryptDocFlags)
		{
			// Zero formats as an empty string, not "none". Bits other than 1 and 2 are dropped, so
			// 7 formats to the same text as 3.
			string result = "";
			if ((1 & encryptDocFlags) > 0) result = "AcrobatFriendlyAcroForm";
			if ((2 & encryptDocFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "AdjustTimesToUTC";
			}
			return result;
		}

		public static int SignatureFlagsToInt(string pdfSignatureFlags)
		{
			string S = Di.xq(Di.w(pdfSignatureFlags));
			int result;

			if (Di.N(S) || SBStrUtils.__Global.StringEquals(S, "none", true))
				return 0;

			result = 0;
			while (true)
			{
				if (Di.N(S))
					break;
				int FlagDividerPos = Di.I(S, ",");
				string FlagToConvert;
				if (FlagDividerPos >= Di.g())
				{
					FlagToConvert = Di.w(Di.e(S, Di.g(), FlagDividerPos - Di.g()));
					S = Di.w(Di.L(S, FlagDividerPos + 1));
				}
				else
				{
					FlagToConvert = S;
					S = "";
				}
				// Input order does not matter:
				// "AddAnnotationForInvisibleSignature,SuppressEmptyAuthorName" also yields 3, and
				// a mistyped name throws even after valid ones.
				if (SBStrUtils.__Global.StringEquals(FlagToConvert, "SuppressEmptyAuthorName", true))
					result |= 1;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "AddAnnotationForInvisibleSignature", true))
					result |= 2;
				else throw new DT(1048580, "Invalid value");
			}
			return result;
		}

		public static string SignatureFlagsToString(int pdfSignatureFlags)
		{
			string result = "";
			if ((1 & pdfSignatureFlags) > 0) result = "SuppressEmptyAuthorName";
			if ((2 & pdfSignatureFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "AddAnnotationForInvisibleSignature";
			}
			return result;
		}

		public static int PAdESFlagsToInt(string pdfPAdESFlags)
		{
			string S = Di.xq(Di.w(pdfPAdESFlags));
			if (Di.N(S) || SBStrUtils.__Global.StringEquals(S, "none", true))
				return 0;

			int result = 0;
			while (true)
			{
				if (Di.N(S))
					break;
				int FlagDividerPos = Di.I(S, ",");
				string FlagToConvert;
				if (FlagDividerPos >= Di.g())
				{
					FlagToConvert = Di.w(Di.e(S, Di.g(), FlagDividerPos - Di.g()));
					S = Di.w(Di.L(S, FlagDividerPos + 1));
				}
				else
				{
					FlagToConvert = S;
					S = "";
				}
				// Seven names cover bits 1 through 64, so the largest mask this parser can return
				// is 127.
				if (SBStrUtils.__Global.StringEquals(FlagToConvert, "UseSigningCertificateV2", true))
					result |= 1;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "IncludeAllRevInfoToDSS", true))
					result |= 2;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "CreateVRIDictionaries", true))
					result |= 4;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "UseUndefBEREncoding", true))
					result |= 8;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "TolerateMissingSigningCertificate", true))
					result |= 16;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "CompressDSS", true))
					result |= 32;
				else if (SBStrUtils.__Global.StringEquals(FlagToConvert, "CreatePBADCompatibleSignature", true))
					result |= 64;
				else throw new DT(1048580, "Invalid value");
			}
			return result;
		}

		public static string PAdESFlagsToString(int pdfPAdESFlags)
		{
			// Output follows bit order, not input order: 36, parsed from
			// "CompressDSS,CreateVRIDictionaries", formats as "CreateVRIDictionaries,CompressDSS".
			// Bits above 64 are dropped.
			string result = "";
			if ((1 & pdfPAdESFlags) > 0) result = "UseSigningCertificateV2";
			if ((2 & pdfPAdESFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "IncludeAllRevInfoToDSS";
			}
			if ((4 & pdfPAdESFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "CreateVRIDictionaries";
			}
			if ((8 & pdfPAdESFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "UseUndefBEREncoding";
			}
			if ((16 & pdfPAdESFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "TolerateMissingSigningCertificate";
			}
			if ((32 & pdfPAdESFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "CompressDSS";
			}
			if ((64 & pdfPAdESFlags) > 0)
			{
				if (!Di.N(result)) result += ",";
				result += "CreatePBADCompatibleSignature";
			}
			return result;
		}

		public static SBPAdES.TSBPAdESExtensionIdentifierMode ToPAdESExtensionIdentifierMode(string value)
		{
			// Empty text, "none" and "NoExtensionIdentifier" all give the no-identifier mode; any
			// name not listed here throws DT 1048580.
			if (Di.N(value) || SBStrUtils.__Global.StringEquals(value, "none", true) || SBStrUtils.__Global.StringEquals(value, "NoExtensionIdentifier", true))
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimNoExtensionIdentifier;
			else if (SBStrUtils.__Global.StringEquals(value, "ESIC", true))
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimESIC;
			else if (SBStrUtils.__Global.StringEquals(value, "ADBE", true))
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBE;
			else if (SBStrUtils.__Global.StringEquals(value, "ADBEIfNotPresent", true))
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent;
			else if (SBStrUtils.__Global.StringEquals(value, "Both", true))
				return SBPAdES.TSBPAdESExtensionIdentifierMode.peimBoth;
			else throw new DT(1048580, "Invalid value");
		}

		public static string PAdESExtensionIdentifierModeToString(SBPAdES.TSBPAdESExtensionIdentifierMode mode)
		{
			// The no-identifier mode and any unlisted value format as "none", which the parser
			// above maps back to the no-identifier mode.
			switch (mode)
			{
				case SBPAdES.TSBPAdESExtensionIdentifierMode.peimESIC:
					return "ESIC";
				case SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBE:
					return "ADBE";
				case SBPAdES.TSBPAdESExtensionIdentifierMode.peimADBEIfNotPresent:
					return "ADBEIfNotPresent";
				case SBPAdES.TSBPAdESExtensionIdentifierMode.peimBoth:
					return "Both";
				default:
					return "none";
			}
		}
	}
	#endregion
}
