/*
 * Converts level codes between two numbering schemes, and converts an options bit set to and from
 * comma-separated names, where bit 1 is UseP7MExtensionForExtendedCAdES and bit 2 is EncodeIRI.
 */
using SBUtils;

namespace sbx220G
{
	internal sealed class LevelConverter
	{
    /// <summary>
    /// Some inputs share an output: 5 and 6 give 6, 7 and 8 give 7, 17 and 18 give 13, and 19 and
    /// 20 give 15. Any other level, such as 9 to 12, goes to Hl.x with "Unsupported level", and the
    /// method then returns 0.
    /// </summary>
    public static int ConvertLevel(int level)
    {
      switch (level)
      {
        default:
          Hl.x(16777217, "Unsupported level");
          return 0;
        case 1:
          return 2;
        case 2:
          return 3;
        case 3:
          return 4;
        case 4:
          return 5;
        case 5:
        case 6:
          return 6;
        case 7:
        case 8:
          return 7;
        case 13:
          return 9;
        case 14:
          return 10;
        case 15:
          return 11;
        case 16:
          return 12;
        case 17:
        case 18:
          return 13;
        case 19:
        case 20:
          return 15;
        case 21:
          return 16;
        case 22:
          return 8;
      }
    }

    /// <summary>
    /// Maps a code back to the lower level of each shared pair, so ConvertLevel(20) is 15 and
    /// ConvertLevelBack(15) is 19. Unlisted codes return 0, and this includes 14, which
    /// ConvertLevel never produces.
    /// </summary>
    public static int ConvertLevelBack(short level)
    {
      switch (level)
      {
        default:
          return 0;
        case 2:
          return 1;
        case 3:
          return 2;
        case 4:
          return 3;
        case 5:
          return 4;
        case 6:
          return 5;
        case 7:
          return 7;
        case 8:
          return 22;
        case 9:
          return 13;
        case 10:
          return 14;
        case 11:
          return 15;
        case 12:
          return 16;
        case 13:
          return 17;
        case 15:
          return 19;
        case 16:
          return 21;
      }
    }

    /// <summary>
    /// Returns 0 when the text processed by Hl.tC(Hl.NC(...)) passes Hl.NV or equals "none".
    /// Otherwise each item adds its bit, so a repeated item changes nothing. Any unknown item
    /// throws Hb with "Invalid value".
    /// </summary>
    public static int ParseOptions(string text)
    {
			string rest = Hl.tC(Hl.NC(text));
			if (Hl.NV(rest) || SBStrUtils.__Global.StringEquals(rest, "none", true))
				return 0;
			int result = 0;	
			while (!Hl.NV(rest))
			{
				int index = Hl.z(rest, ",");
				string item;

				// If a comma is found, the item is the text before it. If not, the whole remainder
				// becomes the final item, and rest is reassigned from Hl.I.
				if (index >= Hl.te())
				{
					item = Hl.NC(Hl.h(rest, Hl.te(), index - Hl.te()));
					rest = Hl.NC(Hl.Uw(rest, index + 1));
				}
				else
				{
					item = rest;
					rest = Hl.I(80022);
				}

				if (SBStrUtils.__Global.StringEquals(item, "usep7mextensionforextendedcades", true))
					result |= 1;
				else if (SBStrUtils.__Global.StringEquals(item, "encodeiri", true))
					result |= 2;
				else
					throw new Hb(1048580, "Invalid value");
			}
      return result;
    }

    /// <summary>
    /// Bits other than 1 and 2 are ignored. For example, 3 gives
    /// "UseP7MExtensionForExtendedCAdES,EncodeIRI", 2 gives "EncodeIRI" and 0 gives an empty
    /// string.
    /// </summary>
    public static string OptionsToString(int options)
    {
      string result = "";
			if ((1 & options) > 0)
				result = "UseP7MExtensionForExtendedCAdES";
			if ((2 & options) > 0)
			{
				if (!Hl.NV(result))
					result += ",";
				result += "EncodeIRI";
			}
      return result;
    }
	}
}
