/*
 * Converts ASiC and CMS signature validity values to small integer codes, and converts a set of
 * two option flags to and from a comma-separated list of names. ParseOptions and FormatOptions use
 * the same names for bits 1 and 2. Name matching in ParseOptions ignores case.
 */
using sb240N;
using sb47F;
using sb47d;
using sb487;
using sbx240M;
using sbx480;
using sbx492;
using sbx493;
using sbx85E;
using sbx9a7;
using sbxAAA;
using sbxAD3;
using sbxADD;
using sbxAFD;
using sbxAFF;
using sbxAd9;
using sbxB18;
using sbxB35;
using sbxB38;
using sbxB4C;
using sbxB9F;
using sbxC82;
using sbxCB9;
using sbxCBB;
using sbxD92;
using sbxE3A;
using sbxE9C;
using sbxE9E;
using sbxEE5;
using sbxF11;
using sbxF9A;
using sbxFEB;
using sbxIAA;
using sbxIC7;
using sbxICD;
using sbxIF3;
using sbxIF5;
using sbxIF6;
using sbxIF9;
using sbxIFB;
using sbxIFD;
using sbxIFE;
using sbxIFG;
using sbxIFH;
using sbxIFI;
using sbxII5;
using sbxII6;
using sbxJB9;
using sbxJD1;
using sbxJDE;
using syspublickeycrypto;
using sysrandom;
using sysutils;
using sysx493;
using sysx494;
using sysx496;
using sysx497;
using sysx4B8;
using sysx4FE;
using sysx526;
using sysx53D;
using sysx54B;
using sysx56D;
using sysx578;
using sysx581;
using sysx59C;
using sysx5A9;
using sysx5DC;
using sysx664;
using sysxAAA;
using sysxAB3;
using sysxACA;
using sysxACB;
using sysxACE;
using sysxAD8;
using sysxAE9;
using sysxB1A;
using sysxB1C;
using sysxB37;
using sysxB39;
using sysxB49;
using sysxB4B;
using sysxB92;
using sysxB95;
using sysxBA8;
using sysxC15;
using sysxD3B;
using sysxD3D;
using sysxD40;
using sysxD48;
using sysxE12;
using sysxE85;
using sysxECC;
using sysxED7;
using sysxEEE;
using sysxF22;
using sysxF27;
using sysxF43;
using sysxF54;
using sysxF67;
using sysxF6F;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace velsaNo
{
	internal sealed class JNc
	{
		/// <summary>
		/// Returns 0 for valid; 2 for corrupted, invalid or failure; 1 for any other value.
		/// </summary>
		public static int MapASiCSignatureValidity(SBASiCContainer.TSBASiCSignatureValidity validity)
		{
			if (validity == SBASiCContainer.TSBASiCSignatureValidity.asvValid)
			{
				return 0;
			}
			if (validity != SBASiCContainer.TSBASiCSignatureValidity.asvCorrupted
				&& validity != SBASiCContainer.TSBASiCSignatureValidity.asvInvalid
				&& validity != SBASiCContainer.TSBASiCSignatureValidity.asvFailure)
			{
				return 1;
			}
			return 2;
		}

		/// <summary>
		/// Returns 0 for valid, 2 for invalid, 3 for signer not found and 4 for every other value.
		/// </summary>
		public static int MapCMSSignatureValidity(SBPKICommon.TSBCMSSignatureValidity validity)
		{
			if (validity == SBPKICommon.TSBCMSSignatureValidity.csvValid)
			{
				return 0;
			}
			if (validity == SBPKICommon.TSBCMSSignatureValidity.csvInvalid)
			{
				return 2;
			}
			if (validity == SBPKICommon.TSBCMSSignatureValidity.csvSignerNotFound)
			{
				return 3;
			}
			return 4;
		}

		public static int ParseOptions(string value)
		{
			string text = aT.qh(aT.b(value));
			bool flag2;
		    int result;

            // Text that aT.a accepts, or "none" in any letter case, yields 0 without parsing.
            if (!aT.a(text) && !SBStrUtils.__Global.StringEquals(text, "none", true))
			{
				result = 0;
				while (!aT.a(text))
				{
                    // Each pass takes the text before the next comma as one item and keeps the
                    // rest; otherwise the whole remaining text is the last item.
                    int separator = aT.EZ(text, ",");
                    string item;
					if (separator >= aT.f())
					{
						item = aT.b(aT.p(text, aT.f(), separator - aT.f()));
						text = aT.b(aT.xJ(text, separator + 1));
					}
					else
					{
						item = text;
						text = "";
					}
					// Names set bits: UseP7MExtensionForExtendedCAdES sets 1 and EncodeIRI sets 2.
					// For example, "encodeiri,UseP7MExtensionForExtendedCAdES" gives 3, and
					// repeating a name sets the same bit again.
					flag2 = SBStrUtils.__Global.StringEquals(item, "usep7mextensionforextendedcades", true);
					if (flag2)
					{
						result |= 1;
					}
					else
					{
						flag2 = SBStrUtils.__Global.StringEquals(item, "encodeiri", true);
						if (!flag2)
						{
							// Any unknown item aborts the whole parse with code 1048580, so no
							// partial result is returned.
							throw new aY(1048580, "Invalid value");
						}
						result |= 2;
					}
				}
				return result;
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Inverse of ParseOptions: 3 gives "UseP7MExtensionForExtendedCAdES,EncodeIRI", 2 gives
		/// "EncodeIRI" and 0 gives an empty string. Bits other than 1 and 2 are ignored.
		/// </summary>
		public static string FormatOptions(int options)
		{
			string result = "";
			if ((1 & options) > 0)
			{
				result = "UseP7MExtensionForExtendedCAdES";
			}
			if ((2 & options) > 0)
			{
				if (!aT.a(result))
				{
					result += ",";
				}
				result += "EncodeIRI";
			}
			return result;
		}
	}
}
