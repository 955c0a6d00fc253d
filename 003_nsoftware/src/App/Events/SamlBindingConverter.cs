/*
 * Converts SAML settings between text, integer, short and enumeration forms: binding-type lists
 * and bit flags, binding indices, data types, POST binding modes, authorization decisions and
 * service-provider session stages. The methods are static, apart from the empty constructor, and
 * share no state, so they can be called in any order. Each binding is one bit: 2 SOAP, 4 PAOS, 8
 * Redirect, 16 POST and 32 Artifact. Value 1 appears only in the index and name lookups. Most
 * conversions handle an out-of-range input by first setting a fallback result and then passing an
 * error code and message to KmipErrors._30c.
 */
using System;

namespace App.Events
{
	public class SamlBindingConverter
	{
		/// <summary>
		/// Builds a bit mask from a list of binding names separated by commas or semicolons and
		/// matched without regard to case. The mask starts at 0, and the names are applied left to
		/// right, each setting or clearing its own bit. A later name therefore overrides an earlier
		/// one for the same binding. For example, "soap,post" becomes "SOAP;POST", and the result
		/// is 2 | 16 = 18. "POST;-POST" yields 0.
		/// </summary>
		public static System.Int16 ParseBindingFlags(System.String value)
		{
			System.Int32 index;
			System.String[] names;
			System.String name;
			System.Boolean include;
			System.Int16 flags = 0;
			// Commas are turned into semicolons so that one split on ';' handles both separators.
			name = SBStrUtils.__Global.StringReplace(value, ",", ";");
			name = SBStrUtils.__Global.StringToUpper(name);
			names = SBStrUtils.__Global.StringSplit(name, ';', true);
			if (names != null)
			{
				for (index = 0; index < names.Length; index++)
				{
					name = names[index];
					// A name is included unless the character at index KmipErrors._kHA() is '-'.
					// That sign character, or a '+', is then removed before the name is compared.
					include = true;
					if (name[KmipErrors._kHA()] == '-')
					{
						include = false;
					}
					if ((name[KmipErrors._kHA()] == '-') || (name[KmipErrors._kHA()] == '+'))
					{
						name = SBStrUtils.__Global.StringRemove(name, KmipErrors._kHA(), 1);
					}
					// Included names OR their bit in, and excluded names AND it out. Excluding a
					// binding that was never set leaves the mask unchanged.
					if (name == "SOAP")
					{
						if (include)
						{
							flags |= 2;
						}
						else
						{
							flags &= ~2;
						}
					}
					else if (name == "PAOS")
					{
						if (include)
						{
							flags |= 4;
						}
						else
						{
							flags &= ~4;
						}
					}
					else if (name == "REDIRECT")
					{
						if (include)
						{
							flags |= 8;
						}
						else
						{
							flags &= ~8;
						}
					}
					else if (name == "POST")
					{
						if (include)
						{
							flags |= 16;
						}
						else
						{
							flags &= ~16;
						}
					}
					else if (name == "ARTIFACT")
					{
						if (include)
						{
							flags |= 32;
						}
						else
						{
							flags &= ~32;
						}
					}
					else
					{
						// A name outside the five known ones changes no bit and is reported with
						// code 30408705.
						KmipErrors._30c(30408705, "Invalid binding name: " + name);
					}
				}
			}
			return flags;
		}
		/// <summary>
		/// Writes every binding in a fixed order, each prefixed with '+' or '-' from FlagSymbol and
		/// followed by a comma. The output does not depend on which bits happen to be set. For
		/// example, flags 18 appends "-SOAP,-PAOS,-Redirect,+POST,-Artifact," after whatever
		/// KmipErrors._Otc() returns.
		/// </summary>
		public static System.String FormatBindingFlags(System.Int16 flags)
		{
			System.String result = KmipErrors._Otc();
			result = result + FlagSymbol(2, flags) + "SOAP,";
			result = result + FlagSymbol(4, flags) + "PAOS,";
			result = result + FlagSymbol(8, flags) + "Redirect,";
			result = result + FlagSymbol(16, flags) + "POST,";
			result = result + FlagSymbol(32, flags) + "Artifact,";
			System.Int32 length;
			if (result != null)
			{
				length = result.Length;
			}
			else
			{
				length = 0;
			}
			// Every append ends with a comma, and the call below receives the length minus one.
			if (length > 0)
			{
				result = KmipErrors._lz(result, KmipErrors._kHA(), length - 1);
			}
			return result;
		}
		/// <summary>
		/// Maps a single binding name, matched without regard to case, to its bit. Unlike
		/// ParseBindingFlags, it accepts no sign prefix and no list.
		/// </summary>
		public static System.Int16 BindingNameToFlag(System.String name)
		{
			name = SBStrUtils.__Global.StringToUpper(name);
			System.Int16 flag;
			if (name == "SOAP")
			{
				flag = 2;
			}
			else if (name == "PAOS")
			{
				flag = 4;
			}
			else if (name == "REDIRECT")
			{
				flag = 8;
			}
			else if (name == "POST")
			{
				flag = 16;
			}
			else if (name == "ARTIFACT")
			{
				flag = 32;
			}
			else
			{
				// An unknown name yields 1, a bit that ParseBindingFlags never sets, and is
				// reported with code 30408705.
				flag = 1;
				KmipErrors._30c(30408705, "Invalid SAML binding type: " + name);
			}
			return flag;
		}
		/// <summary>
		/// Maps index 0 to 5 to the bit 1 &lt;&lt; index, so index 3 gives 8 (Redirect). Any other
		/// index yields 1 and error 30408706, with the index included in the message.
		/// </summary>
		public static System.Int16 IndexToBindingFlag(System.Int32 index)
		{
			System.Int16 flag;
			if (index == 0)
			{
				flag = 1;
			}
			else if (index == 1)
			{
				flag = 2;
			}
			else if (index == 2)
			{
				flag = 4;
			}
			else if (index == 3)
			{
				flag = 8;
			}
			else if (index == 4)
			{
				flag = 16;
			}
			else if (index == 5)
			{
				flag = 32;
			}
			else
			{
				flag = 1;
				KmipErrors._30c(30408706, "Invalid SAML binding type: " + KmipErrors._gkb(index));
			}
			return flag;
		}
		/// <summary>
		/// Does the reverse of IndexToBindingFlag and accepts only a single bit. A combined mask
		/// such as 18 falls to the else branch, yields index 0 and reports error 30408706.
		/// </summary>
		public static System.Int32 BindingFlagToIndex(System.Int16 flag)
		{
			System.Int32 index;
			if (flag == 1)
			{
				index = 0;
			}
			else if (flag == 2)
			{
				index = 1;
			}
			else if (flag == 4)
			{
				index = 2;
			}
			else if (flag == 8)
			{
				index = 3;
			}
			else if (flag == 16)
			{
				index = 4;
			}
			else if (flag == 32)
			{
				index = 5;
			}
			else
			{
				index = 0;
				KmipErrors._30c(30408706, "Invalid SAML binding type: ");
			}
			return index;
		}
		/// <summary>
		/// Maps 0, 1 and 2 to none, request and response. Any other value yields sdtNone and error
		/// 30408708.
		/// </summary>
		public static SBXMLSAMLBind.TSBSAMLDataType DataTypeIntToEnum(System.Int32 Value)
		{
			SBXMLSAMLBind.TSBSAMLDataType result;
			if (Value == 0)
			{
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
			}
			else if (Value == 1)
			{
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtRequest;
			}
			else if (Value == 2)
			{
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtResponse;
			}
			else
			{
				result = SBXMLSAMLBind.TSBSAMLDataType.sdtNone;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Does the reverse of DataTypeIntToEnum, with 0 as the fallback for an unlisted enum
		/// value.
		/// </summary>
		public static System.Int32 DataTypeEnumToInt(SBXMLSAMLBind.TSBSAMLDataType Value)
		{
			System.Int32 result;
			if (Value == SBXMLSAMLBind.TSBSAMLDataType.sdtNone)
			{
				result = 0;
			}
			else if (Value == SBXMLSAMLBind.TSBSAMLDataType.sdtRequest)
			{
				result = 1;
			}
			else if (Value == SBXMLSAMLBind.TSBSAMLDataType.sdtResponse)
			{
				result = 2;
			}
			else
			{
				result = 0;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Passes 0 to 2 through unchanged while narrowing to short. Anything else becomes 0 with
		/// error 30408708.
		/// </summary>
		public static System.Int16 IntToShortCode(System.Int32 value)
		{
			System.Int16 result;
			if (value == 0)
			{
				result = 0;
			}
			else if (value == 1)
			{
				result = 1;
			}
			else if (value == 2)
			{
				result = 2;
			}
			else
			{
				result = 0;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		public static System.Int32 ShortCodeToInt(System.Int16 value)
		{
			System.Int32 result;
			if (value == 0)
			{
				result = 0;
			}
			else if (value == 1)
			{
				result = 1;
			}
			else if (value == 2)
			{
				result = 2;
			}
			else
			{
				result = 0;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Passes 0 to 4 through unchanged. The fallback here is 0, while the reverse method below
		/// falls back to -1.
		/// </summary>
		public static System.Int16 IntToShortBindingMode(System.Int32 value)
		{
			System.Int16 result;
			if (value == 0)
			{
				result = 0;
			}
			else if (value == 1)
			{
				result = 1;
			}
			else if (value == 2)
			{
				result = 2;
			}
			else if (value == 3)
			{
				result = 3;
			}
			else if (value == 4)
			{
				result = 4;
			}
			else
			{
				result = 0;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Widens 0 to 4 unchanged. Any other short returns -1 with error 30408708.
		/// </summary>
		public static System.Int32 ShortBindingModeToInt(System.Int16 value)
		{
			System.Int32 result;
			if (value == 0)
			{
				result = 0;
			}
			else if (value == 1)
			{
				result = 1;
			}
			else if (value == 2)
			{
				result = 2;
			}
			else if (value == 3)
			{
				result = 3;
			}
			else if (value == 4)
			{
				result = 4;
			}
			else
			{
				result = -1;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Maps 0 to client mode and 1 to server mode. Any other value yields client mode with an
		/// error.
		/// </summary>
		public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode POSTBindingModeToEnum(System.Int32 Value)
		{
			SBXMLSAMLBind.TSBSAMLPOSTBindingMode result;
			if (Value == 0)
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
			}
			else if (Value == 1)
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
			}
			else
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Does the reverse of POSTBindingModeToEnum and returns -1 for an unlisted mode.
		/// </summary>
		public static System.Int32 POSTBindingModeToInt(SBXMLSAMLBind.TSBSAMLPOSTBindingMode Value)
		{
			System.Int32 result;
			if (Value == SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient)
			{
				result = 0;
			}
			else if (Value == SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer)
			{
				result = 1;
			}
			else
			{
				result = -1;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Splits text into lines by assigning it to a TElStringList's Text property. It then
		/// copies each list item, in order, into the array returned by KmipErrors._vCb for
		/// list.Count entries.
		/// </summary>
		public static System.String[] SplitLines(System.String text)
		{
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			System.String[] lines = null;
			try
			{
				list.Text = text;
				lines = KmipErrors._vCb(lines, list.Count);
				for (System.Int32 index = 0; index < list.Count; index++)
				{
					lines[index] = list[index];
				}
			}
			finally
			{
				// The list is passed to KmipErrors._pu inside finally, so the call runs even when
				// the assignment or the copy throws.
				object listObject = list;
				KmipErrors._pu(ref listObject);
			}
			return lines;
		}
		/// <summary>
		/// Maps 0, 1 and 2 to permit, deny and indeterminate. Any other value yields permit
		/// together with an error.
		/// </summary>
		public static SBXMLSAMLCore.TSBSAMLDecision DecisionIntToEnum(System.Int32 Value)
		{
			SBXMLSAMLCore.TSBSAMLDecision result;
			if (Value == 0)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
			}
			else if (Value == 1)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
			}
			else if (Value == 2)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
			}
			else
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Does the reverse of DecisionIntToEnum and returns -1 for an unlisted decision.
		/// </summary>
		public static System.Int32 DecisionEnumToInt(SBXMLSAMLCore.TSBSAMLDecision Value)
		{
			System.Int32 result;
			if (Value == SBXMLSAMLCore.TSBSAMLDecision.sadnPermit)
			{
				result = 0;
			}
			else if (Value == SBXMLSAMLCore.TSBSAMLDecision.sadnDeny)
			{
				result = 1;
			}
			else if (Value == SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate)
			{
				result = 2;
			}
			else
			{
				result = -1;
				KmipErrors._30c(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}
		/// <summary>
		/// Names each of the eleven listed stages with its enum name minus the "sps" prefix. Any
		/// other value becomes an empty string.
		/// </summary>
		public static System.String SPSessionStageEnumToStr(SBSAMLServiceProvider.TSBSAMLSPStage Stage)
		{
			System.String result;
			switch (Stage)
			{
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsStart: result = "Start"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsAuthnRequestSent: result = "AuthnRequestSent"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsResponseReceived: result = "ResponseReceived"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsResourceSupplied: result = "ResourceSupplied"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutRequestSent: result = "LogoutRequestSent"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutResponseReceived: result = "LogoutResponseReceived"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutRequestRecv: result = "LogoutRequestRecv"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutResponseSent: result = "LogoutResponseSent"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsArtifactResolveRecv: result = "ArtifactResolveRecv"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsArtifactResponseSent: result = "ArtifactResponseSent"; break;
				case SBSAMLServiceProvider.TSBSAMLSPStage.spsFinish: result = "Finish"; break;
				default: result = ""; break;
			}
			return result;
		}
		/// <summary>
		/// Matches the strings produced by SPSessionStageEnumToStr, ignoring case. Both "Finish"
		/// and any unmatched string, including the empty string returned above for an unlisted
		/// stage, map to spsFinish, and no error is reported.
		/// </summary>
		public static SBSAMLServiceProvider.TSBSAMLSPStage SPSessionStageStrToEnum(System.String S)
		{
			SBSAMLServiceProvider.TSBSAMLSPStage result;
			if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "Start"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsStart;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "AuthnRequestSent"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsAuthnRequestSent;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ResponseReceived"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsResponseReceived;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ResourceSupplied"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsResourceSupplied;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutRequestSent"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutRequestSent;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutResponseReceived"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutResponseReceived;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutRequestRecv"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutRequestRecv;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "LogoutResponseSent"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsLogoutResponseSent;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ArtifactResolveRecv"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsArtifactResolveRecv;
			}
			else if (SBStrUtils.__Global.StringEqualsIgnoreCase(S, "ArtifactResponseSent"))
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsArtifactResponseSent;
			}
			else
			{
				result = SBSAMLServiceProvider.TSBSAMLSPStage.spsFinish;
			}
			return result;
		}
		public SamlBindingConverter() {
		}
		/// <summary>
		/// Returns '+' when flags shares any bit with flag and '-' otherwise. For example, flag 16
		/// with flags 18 gives '+', and flag 2 with flags 16 gives '-'.
		/// </summary>
		internal static char FlagSymbol(short flag, short flags) {
			char symbol;
			if ((flags & flag) > 0) {
				symbol = '+';
			} else {
				symbol = '-';
			}
			return symbol;
		}
	}
}
