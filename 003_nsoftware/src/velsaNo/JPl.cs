/*
 * Static conversions between SAML library enumerations or flags and the small integer codes used
 * by the other classes. It also builds a text view of binding flags, splits text into lines and
 * maps digest names to algorithm URIs. Each mapping is an if chain. Most invalid inputs pass an
 * error code and message to aT.Ed and keep a fallback result, while v, OL and OO fall back without
 * calling it.
 */
using System;
using SBConstants;
using SBSAMLCommon;
using SBSAMLIdentityProvider;
using SBSAMLServiceProvider;
using SBSAMLCore;
using SBStringList;
using SBXMLSAMLBind;
using SBXMLSAMLCommon;
using SBXMLSAMLCore;
using velsaNo;
using SBUtils;

namespace velsaNo
{
	public class JPl
	{
		/// <summary>
		/// Tests one bit, e.g. bindings 24 (8 and 16) with flag 8 gives '+', and with flag 2 gives
		/// '-'.
		/// </summary>
		private static char Y(short flag, short bindings)
		{
			char result;
			if ((bindings & flag) > 0)
			{
				result = '+';
			}
			else
			{
				result = '-';
			}
			return result;
		}

		/// <summary>
		/// Lists five named flags as "+" or "-" entries separated by commas; flag 1 has no entry.
		/// Example: bindings 18 (2 and 16) builds "+SOAP,-PAOS,-Redirect,+POST,-Artifact," before
		/// the last step.
		/// </summary>
		public static string L(short bindings)
		{
			string text = aT.e();
			text = text + new string(Y(2, bindings), 1) + "SOAP,";
			text = text + new string(Y(4, bindings), 1) + "PAOS,";
			text = text + new string(Y(8, bindings), 1) + "Redirect,";
			text = text + new string(Y(16, bindings), 1) + "POST,";
			text = text + new string(Y(32, bindings), 1) + "Artifact,";
			string textCopy = text;
			int textLength;
			if (text != null)
			{
				textLength = textCopy.Length;
			}
			else
			{
				textLength = 0;
			}
			// The five appended entries make the text non-empty, so this branch always runs; it
			// calls aT.p with aT.f() and a length one short of the built text.
			if (textLength > 0)
			{
				string source = text;
				int startIndex = aT.f();
				string sourceCopy = text;
				int sourceLength;
				if (text != null)
				{
					sourceLength = sourceCopy.Length;
				}
				else
				{
					sourceLength = 0;
				}
				text = aT.p(source, startIndex, sourceLength - 1);
			}
			return text;
		}

		/// <summary>
		/// Maps an index from 0 to 5 to the single flag 1 &lt;&lt; index, e.g. 3 gives 8. Any other
		/// index calls aT.Ed and yields 1 if control returns.
		/// </summary>
		public static short P(int bindingType)
		{
			short result;
			if (bindingType == 0)
			{
				result = 1;
			}
			else if (bindingType == 1)
			{
				result = 2;
			}
			else if (bindingType == 2)
			{
				result = 4;
			}
			else if (bindingType == 3)
			{
				result = 8;
			}
			else if (bindingType == 4)
			{
				result = 16;
			}
			else if (bindingType == 5)
			{
				result = 32;
			}
			else
			{
				result = 1;
				aT.Ed(30408706, "Invalid SAML binding type: " + aT.qC(bindingType));
			}
			return result;
		}

		/// <summary>
		/// Inverse of P: only a single flag is accepted, e.g. 16 gives 4. A combined value such as
		/// 24 reaches aT.Ed and yields 0.
		/// </summary>
		public static int f(short binding)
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
				aT.Ed(30408706, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// st64, st8 and st32 become 0, 1 and 2; any other data type calls aT.Ed.
		/// </summary>
		public static int n(SBXMLSAMLBind.TSBSAMLDataType dataType)
		{
			int result;
			if (dataType == SBXMLSAMLBind.TSBSAMLDataType.st64)
			{
				result = 0;
			}
			else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.st8)
			{
				result = 1;
			}
			else if (dataType == SBXMLSAMLBind.TSBSAMLDataType.st32)
			{
				result = 2;
			}
			else
			{
				result = 0;
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// D and Y(short) pass 0, 1 and 2 through unchanged between int and short; other values
		/// call aT.Ed and give 0.
		/// </summary>
		public static short D(int value)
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
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int Y(short value)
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
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// c and b do the same for 0 to 4, except that b gives -1 for an unknown value.
		/// </summary>
		public static short c(int value)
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
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int b(short value)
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
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// 0 selects client mode and 1 server mode; anything else calls aT.Ed and defaults to
		/// client.
		/// </summary>
		public static SBXMLSAMLBind.TSBSAMLPOSTBindingMode G(int value)
		{
			SBXMLSAMLBind.TSBSAMLPOSTBindingMode result;
			if (value == 0)
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
			}
			else if (value == 1)
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmServer;
			}
			else
			{
				result = SBXMLSAMLBind.TSBSAMLPOSTBindingMode.spmClient;
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Lets TElStringList split the text into lines, sizes the array to the line count through
		/// aT.Ei, and copies the lines in order. The list goes to aT.j in the finally block, so
		/// that step runs even when splitting or copying throws.
		/// </summary>
		public static string[] R(string text)
		{
			SBStringList.TElStringList list = new SBStringList.TElStringList();
			string[] result = null;
			try
			{
				list.Text = text;
				result = aT.Ei(result, list.Count);
				int last = list.Count - 1;
				int index = 0;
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
				object listObject = list;
				aT.j(ref listObject);
				list = (SBStringList.TElStringList)listObject;
			}
			return result;
		}

		/// <summary>
		/// K maps 0, 1 and 2 to permit, deny and indeterminate; a does the reverse and gives -1 for
		/// any other decision.
		/// </summary>
		public static SBXMLSAMLCore.TSBSAMLDecision K(int value)
		{
			SBXMLSAMLCore.TSBSAMLDecision result;
			if (value == 0)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
			}
			else if (value == 1)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnDeny;
			}
			else if (value == 2)
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnIndeterminate;
			}
			else
			{
				result = SBXMLSAMLCore.TSBSAMLDecision.sadnPermit;
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		public static int a(SBXMLSAMLCore.TSBSAMLDecision decision)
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
				aT.Ed(30408708, "Invalid SAML binding type");
			}
			return result;
		}

		/// <summary>
		/// Both stage converters hand the work to the library's own enum-to-text functions.
		/// </summary>
		public static string s(SBSAMLServiceProvider.TSBSAMLSPStage stage)
		{
			return SBSAMLServiceProvider.__Global.SPSessionStageEnumToStr(stage);
		}

		public static string q(SBSAMLIdentityProvider.TSBSAMLIDPStage stage)
		{
			return SBSAMLIdentityProvider.__Global.IdPSessionStageEnumToStr(stage);
		}

		/// <summary>
		/// Turns a digest name compared by aT.EW into its algorithm URI. An unknown name is
		/// returned unchanged when allowCustom is set, e.g. "FOO" gives "FOO"; otherwise aT.Ed is
		/// called and null is returned.
		/// </summary>
		public static string R(string algorithm, bool allowCustom)
		{
			string result = null;
			if (aT.EW(algorithm, "SHA256"))
			{
				result = "http://www.w3.org/2001/04/xmlenc#sha256";
			}
			else if (aT.EW(algorithm, "MD5"))
			{
				result = "http://www.w3.org/2001/04/xmldsig-more#md5";
			}
			else if (aT.EW(algorithm, "SHA1"))
			{
				result = "http://www.w3.org/2000/09/xmldsig#sha1";
			}
			else if (aT.EW(algorithm, "SHA224"))
			{
				result = "http://www.w3.org/2001/04/xmldsig-more#sha224";
			}
			else if (aT.EW(algorithm, "SHA384"))
			{
				result = "http://www.w3.org/2001/04/xmldsig-more#sha384";
			}
			else if (aT.EW(algorithm, "SHA512"))
			{
				result = "http://www.w3.org/2001/04/xmlenc#sha512";
			}
			else if (aT.EW(algorithm, "RIPEMD160"))
			{
				result = "http://www.w3.org/2001/04/xmlenc#ripemd160";
			}
			else if (aT.EW(algorithm, "WHIRLPOOL"))
			{
				result = "http://www.w3.org/2007/05/xmldsig-more#whirlpool";
			}
			else if (aT.EW(algorithm, "SHA3-224"))
			{
				result = "http://www.w3.org/2007/05/xmldsig-more#sha3-224";
			}
			else if (aT.EW(algorithm, "SHA3-256"))
			{
				result = "http://www.w3.org/2007/05/xmldsig-more#sha3-256";
			}
			else if (aT.EW(algorithm, "SHA3-384"))
			{
				result = "http://www.w3.org/2007/05/xmldsig-more#sha3-384";
			}
			else if (aT.EW(algorithm, "SHA3-512"))
			{
				result = "http://www.w3.org/2007/05/xmldsig-more#sha3-512";
			}
			else if (allowCustom)
			{
				result = algorithm;
			}
			else
			{
				aT.Ed(30408708, "Unsupported digest algorithm: " + algorithm);
			}
			return result;
		}

		/// <summary>
		/// Signature validity becomes 0 to 5, and an unlisted value shares code 1 with ssvUnknown;
		/// OL reverses it, so OL(v(x)) returns x for the six listed values.
		/// </summary>
		public static int v(SBXMLSAMLCore.TSBSAMLXMLSignatureValidity validity)
		{
			int result;
			if (validity == SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvValid)
			{
				result = 0;
			}
			else if (validity == SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown)
			{
				result = 1;
			}
			else if (validity == SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvCorrupted)
			{
				result = 2;
			}
			else if (validity == SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvSignerNotFound)
			{
				result = 3;
			}
			else if (validity == SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvFailure)
			{
				result = 4;
			}
			else if (validity == SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted)
			{
				result = 5;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		public static SBXMLSAMLCore.TSBSAMLXMLSignatureValidity OL(int value)
		{
			SBXMLSAMLCore.TSBSAMLXMLSignatureValidity result;
			if (value == 0)
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvValid;
			}
			else if (value == 1)
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown;
			}
			else if (value == 2)
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvCorrupted;
			}
			else if (value == 3)
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvSignerNotFound;
			}
			else if (value == 4)
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvFailure;
			}
			else if (value == 5)
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvReferenceCorrupted;
			}
			else
			{
				result = SBXMLSAMLCore.TSBSAMLXMLSignatureValidity.ssvUnknown;
			}
			return result;
		}

		/// <summary>
		/// 0 to 3 select auto, validate, require and ignore; any other value silently falls back to
		/// auto.
		/// </summary>
		public static SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy OO(int value)
		{
			SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy result;
			if (value == 0)
			{
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpAuto;
			}
			else if (value == 1)
			{
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpValidate;
			}
			else if (value == 2)
			{
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpRequire;
			}
			else if (value == 3)
			{
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpIgnore;
			}
			else
			{
				result = SBXMLSAMLCommon.TSBSAMLSignatureValidationPolicy.svpAuto;
			}
			return result;
		}
	}
}
