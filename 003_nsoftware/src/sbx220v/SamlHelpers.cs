/*
 * Converts SAML bindings, data types, decisions, POST modes and service-provider stages between
 * strings, small integer indexes and the library's enums. Each binding is a single bit: SOAP 2,
 * PAOS 4, Redirect 8, POST 16, Artifact 32. The value 1 is reachable only through the index
 * converters. BindingsFromString and BindingsToString turn a set of these bits into a signed name
 * list and back. Each converter has an else branch that assigns a fallback result and passes a
 * message to ZS.j. SplitLines breaks text into lines through a TElStringList.
 */
using System;

namespace sbx220v
{
	public class SamlHelpers
	{
		/// <summary>
		/// Parses a list of binding names into a bit set that starts at 0. Entries are applied left
		/// to right: a '-' prefix clears a bit, and '+' or no prefix sets it. Example: "soap,-post"
		/// becomes "SOAP;-POST", SOAP sets 2 and -POST clears 16, giving 2. For "POST;-POST" the
		/// result is 0.
		/// </summary>
		public static short BindingsFromString(string bindings)
		{
			short result = 0;
			// Commas become semicolons so that both separators split the same way. Uppercasing
			// lets "Redirect" from BindingsToString match "REDIRECT" below.
			string s = SBStrUtils.__Global.StringReplace(bindings, ",", ";");
			s = SBStrUtils.__Global.StringToUpper(s);
			string[] parts = SBStrUtils.__Global.StringSplit(s, ';', true);
			string[] partsCopy = parts;
			int count;
			if (parts != null)
			{
				count = partsCopy.Length;
			}
			else
			{
				count = 0;
			}
			int last = count - 1;
			int index = 0;
			if (index <= last)
			{
				last++;
				do
				{
					s = parts[index];
					bool enable = true;
					// The sign test has to come before the StringRemove below, which deletes the
					// prefix character so that the bare name can be compared.
					if (s[ZS.m()] == '-')
					{
						enable = false;
					}
					if (s[ZS.m()] == '-' || s[ZS.m()] == '+')
					{
						s = SBStrUtils.__Global.StringRemove(s, ZS.m(), 1);
					}
					if (s == "SOAP")
					{
						if (enable)
						{
							result = (short)(result | 2);
						}
						else
						{
							// Each mask is 0xFFFF with one bit cleared; for example, 0xFFFD clears
							// only bit 2 and keeps the bits already gathered.
							result = (short)(result & 0xFFFD);
						}
					}
					else if (s == "PAOS")
					{
						if (enable)
						{
							result = (short)(result | 4);
						}
						else
						{
							result = (short)(result & 0xFFFB);
						}
					}
					else if (s == "REDIRECT")
					{
						if (enable)
						{
							result = (short)(result | 8);
						}
						else
						{
							result = (short)(result & 0xFFF7);
						}
					}
					else if (s == "POST")
					{
						if (enable)
						{
							result = (short)(result | 0x10);
						}
						else
						{
							result = (short)(result & 0xFFEF);
						}
					}
					else if (s == "ARTIFACT")
					{
						if (enable)
						{
							result = (short)(result | 0x20);
						}
						else
						{
							result = (short)(result & 0xFFDF);
						}
					}
					else
					{
						// Any name other than the five listed comes here, with its sign prefix
						// already stripped.
						ZS.j(30408705, "Invalid binding name: " + s);
					}
					index++;
				}
				while (index != last);
			}
			return result;
		}

		/// <summary>
		/// Writes all five bindings in a fixed order, each as '+' or '-' from FlagSign followed by
		/// the name and a comma. The final step passes ZS.n a length one less than the full string.
		/// Example: bindings 18 (16+2) first builds "+SOAP,-PAOS,-Redirect,+POST,-Artifact,". The
		/// value 1 has no entry here.
		/// </summary>
		public static string BindingsToString(short bindings)
		{
			string result = ZS.Q();
			result = result + new string(FlagSign(2, bindings), 1) + "SOAP,";
			result = result + new string(FlagSign(4, bindings), 1) + "PAOS,";
			result = result + new string(FlagSign(8, bindings), 1) + "Redirect,";
			result = result + new string(FlagSign(16, bindings), 1) + "POST,";
			result = result + new string(FlagSign(32, bindings), 1) + "Artifact,";
			string current = result;
			int length;
			if (result != null)
			{
				length = current.Length;
			}
			else
			{
				length = 0;
			}
			if (length > 0)
			{
				string source = result;
				int start = ZS.m();
				string lengthSource = result;
				int fullLength;
				if (result != null)
				{
					fullLength = lengthSource.Length;
				}
				else
				{
					fullLength = 0;
				}
				result = ZS.n(source, start, fullLength - 1);
			}
			return result;
		}

		/// <summary>
		/// Accepts a single name in any case and returns its bit; it takes no sign prefix or list.
		/// An unknown name yields 1 alongside the ZS.j call.
		/// </summary>
		public static short BindingFromName(string name)
		{
			name = SBStrUtils.__Global.StringToUpper(name);
			short result;
			if (name == "SOAP")
			{
				result = 2;
			}
			else if (name == "PAOS")
			{
				result = 4;
			}
			else if (name == "REDIRECT")
			{
				result = 8;
			}
			else if (name == "POST")
			{
				result = 16;
			}
			else if (name == "ARTIFACT")
			{
				result = 32;
			}
			else
			{
				result = 1;
				ZS.j(30408705, "Invalid SAML binding type: " + name);
			}
			return result;
		}

		/// <summary>
		/// Maps index n from 0 to 5 to the bit 1 &lt;&lt; n; for example, 3 gives 8. BindingToIndex
		/// is its inverse.
		/// </summary>
		public static short BindingFromIndex(int index)
		{
			short result;
			if (index == 0)
			{
				result = 1;
			}
			else if (index == 1)
			{
				result = 2;
			}
			else if (index == 2)
			{
				result = 4;
			}
			else if (index == 3)
			{
				result = 8;
			}
			else if (index == 4)
			{
				result = 16;
			}
			else if (index == 5)
			{
				result = 32;
			}
			else
			{
				result = 1;
				ZS.j(30408706, "Invalid SAML binding type: " + ZS.rt(index));
			}
			return result;
		}

		/// <summary>
		/// Only single-bit values from 1 to 32 map back. A combined set such as 6 (SOAP with PAOS)
		/// takes the fallback branch with result 0.
		/// </summary>
		public static int BindingToIndex(short binding)
		{
			int result;
			if (binding == 1)
			{
				result = 0;
			}
			else if (binding == 2)
			{
				result = 1;
			}
			else if (binding == 4)
			{
				result = 2;
			}
			else if (binding == 8)
			{
				result = 3;
			}
			else if (binding == 16)
			{
				result = 4;
			}
			else if (binding == 32)
			{
				result = 5;
			}
			else
			{
				result = 0;
				ZS.j(30408706, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Maps sdaDefault, sdaBase64 and sdaBinary to 0, 1 and 2; any other value gives 0.
		/// </summary>
		public static int DataTypeToInt(SBXMLSAMLBind.TSBSAMLDataType dataType)
		{
			int result;
			if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdaDefault)
			{
				result = 0;
			}
			else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdaBase64)
			{
				result = 1;
			}
			else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.sdaBinary)
			{
				result = 2;
			}
			else
			{
				result = 0;
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Passes 0, 1 and 2 through unchanged as a short; any other value falls back to 0.
		/// </summary>
		public static short ShortFromIndex3(int value)
		{
			short result;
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
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		public static int IndexFromShort3(short value)
		{
			int result;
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
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Passes 0 through 4 through unchanged; any other value falls back to 0.
		/// </summary>
		public static short ShortFromIndex5(int value)
		{
			short result;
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
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Here the fallback is -1, not the 0 used by IndexFromShort3, so an out-of-range input can
		/// be told apart from 0 in the result.
		/// </summary>
		public static int IndexFromShort5(short value)
		{
			int result;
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
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// 0 maps to spmClient and 1 to spmServer; any other value also yields spmClient.
		/// </summary>
		public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode PostBindingModeFromInt(int mode)
		{
			SBXMLSAMLBind.TSBSAMLPOSTBindingMode result;
			if (mode == 0)
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
			}
			else if (mode == 1)
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
			}
			else
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Lines come from assigning the text to a TElStringList and copying its entries in order
		/// into the array obtained from ZS.O with list.Count.
		/// </summary>
		public static string[] SplitLines(string text)
		{
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			string[] result = null;
			try
			{
				list.Text = text;
				result = ZS.O(result, list.Count);
				int last = list.Count - 1;
				int index = 0;
				// The do-while with last incremented runs the body Count times and skips it
				// entirely when the list is empty.
				if (index <= last)
				{
					last++;
					do
					{
						result[index] = list[index];
						index++;
					}
					while (index != last);
				}
			}
			finally
			{
				// Runs even when copying throws, handing the list to ZS.sh by ref through an
				// object variable and casting the result back.
				object listObject = list;
				ZS.sh(ref listObject);
				list = (SBStringList.TElStringList)listObject;
			}
			return result;
		}

		/// <summary>
		/// 0, 1 and 2 map to permit, deny and indeterminate; any other integer yields sadnPermit.
		/// </summary>
		public static SBXMLSAMLCore.TSBSAMLDecision DecisionFromInt(int decision)
		{
			SBXMLSAMLCore.TSBSAMLDecision result;
			if (decision == 0)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
			}
			else if (decision == 1)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
			}
			else if (decision == 2)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
			}
			else
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Inverse of DecisionFromInt, with -1 as the fallback for an unlisted enum value.
		/// </summary>
		public static int DecisionToInt(SBXMLSAMLCore.TSBSAMLDecision decision)
		{
			int result;
			if (decision == SBXMLSAMLCore.TSBSAMLDecision.sadnPermit)
			{
				result = 0;
			}
			else if (decision == SBXMLSAMLCore.TSBSAMLDecision.sadnDeny)
			{
				result = 1;
			}
			else if (decision == SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate)
			{
				result = 2;
			}
			else
			{
				result = -1;
				ZS.j(30408708, "Invalid SAML binding type: ");
			}
			return result;
		}

		/// <summary>
		/// Returns the stage name without its "sssps" prefix, so ssspsStart gives "Start". An
		/// unlisted stage gives the empty string.
		/// </summary>
		public static string SPStageToString(SBSAMLServiceProvider.TSBSAMLSPStage stage)
		{
			switch (stage)
			{
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsStart:
				return "Start";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsAuthnRequestSent:
				return "AuthnRequestSent";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsResponseReceived:
				return "ResponseReceived";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsResourceSupplied:
				return "ResourceSupplied";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsLogoutRequestSent:
				return "LogoutRequestSent";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsLogoutResponseReceived:
				return "LogoutResponseReceived";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsLogoutRequestRecv:
				return "LogoutRequestRecv";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsLogoutResponseSent:
				return "LogoutResponseSent";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsArtifactResolveRecv:
				return "ArtifactResolveRecv";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsArtifactResponseSent:
				return "ArtifactResponseSent";
			case SBSAMLServiceProvider.TSBSAMLSPStage.ssspsFinish:
				return "Finish";
			default:
				return "";
			}
		}

		/// <summary>
		/// Returns '+' when the flag's bit is set in bindings, else '-'. For example, flag 16 with
		/// bindings 18 gives '+'.
		/// </summary>
		private static char FlagSign(short flag, short bindings)
		{
			if ((bindings & flag) > 0)
			{
				return '+';
			}
			return '-';
		}
	}
}
