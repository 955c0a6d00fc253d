/*
 * Static converters: they map ASiC and CMS signature validity values to integer codes, and turn a
 * comma-separated option list into bit flags and back.
 */
using SBStrUtils;

namespace sbx240K
{
	internal sealed class diC
	{
		/// <summary>
		/// Value 4 maps to 0, values 1 to 3 map to 2, and every other value maps to 1.
		/// </summary>
		public static int V(SBASiCContainer.TSBASiCSignatureValidity validity)
		{
			switch ((int) validity)
			{
				case 4:
					return 0;
				case 1:
				case 2:
				case 3:
					return 2;
				default:
					return 1;
			}
		}
		
		/// <summary>
		/// Values 0 to 3 map to 0, 2, 3 and 4; any other value also maps to 4.
		/// </summary>
		public static int A(SBPKICommon.TSBCMSSignatureValidity validity)
		{
			switch ((int) validity)
			{
				case 0:
					return 0;
				case 1:
					return 2;
				case 2:
					return 3;
				case 3:
					return 4;
				default:
					return 4;
			}
		}
		
		/// <summary>
		/// An empty string or "none" gives 0. Otherwise each comma-separated item is matched
		/// without regard to case and ORs in its bit, and any unknown item throws Qr.
		/// </summary>
		public static int Q(string value)
		{
			string rest = Qe.WD(Qe.b(value));
			int flags;
			if (Qe.W(rest)
				|| SBStrUtils.__Global.StringEquals(rest, "none", true))
			{
				flags = 0;
				return flags;
			}
			flags = 0;
			while (!Qe.W(rest))
			{
				int separator = Qe.u(rest, ",");
				string item;
				if (!(separator < Qe.d()))
				{
					item = Qe.b(Qe.r(rest, Qe.d(), separator - Qe.d()));
					rest = Qe.b(Qe.JC(rest, separator + 1));
				}
				else
				{
					item = rest;
					rest = "";
				}
				if (SBStrUtils.__Global.StringEquals(item, "usep7mextensionforextendedcades", true)) flags |= 1;
				else if (SBStrUtils.__Global.StringEquals(item, "encodeiri", true)) flags |= 2;
				else throw new Qr(1048580, "Invalid value");
			}
			return flags;
		}
		
		/// <summary>
		/// For example, flags 3 gives "UseP7MExtensionForExtendedCAdES,EncodeIRI", which Q parses
		/// back to 3. Bits other than 1 and 2 are ignored.
		/// </summary>
		public static string P(int flags)
		{
			string result = "";
			if ((1 & flags) > 0) result = "UseP7MExtensionForExtendedCAdES";
			if ((2 & flags) > 0)
			{
				if (!Qe.W(result)) result += ",";
				result += "EncodeIRI";
			}
			return result;
		}
	}
}
