/*
 * Converts level codes between two numbering schemes, and converts a flag integer to and from a
 * comma-separated text form. Ih and Is map levels in opposite directions. Iw parses names into
 * bits, and Ie writes bits back as names.
 */
namespace sbx220w {
    internal sealed class QaO {
        /// <summary>
        /// Several inputs share a result: 5 and 6 give 6, 7 and 8 give 7, 17 and 18 give 13, and 19
        /// and 20 give 15. Unlisted levels, such as 9 to 12, go to zE.R, and then 0 is returned.
        /// </summary>
        public static int Ih(int level) {
            switch (level) {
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
            case 22:
                return 8;
            case 21:
                return 16;
            }
            zE.R(16777217, "Unsupported level");
            return 0;
        }
        /// <summary>
        /// Partial inverse of Ih. It returns 0 without reporting for unmapped codes, including 14.
        /// Merged levels do not round-trip: Ih(6) is 6, but Is(6) is 5.
        /// </summary>
        public static int Is(short level) {
            switch (level) {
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
            return 0;
        }
        public static int Iw(string value) {
            string rest = zE.Gr(zE.Y(value));
            // Returns 0 when zE.l holds for the text or the text matches none.
            if (!zE.l(rest) ? SBStrUtils.__Global.StringEquals(rest, "none", true) : true) return 0;
            int flags = 0;
            while (true) {
                string item;
                if (zE.l(rest)) break;
                int pos = zE.E(rest, ",");
                // When pos is at least zE.S(), the text before the comma becomes the item and the
                // text after it is kept for the next pass. Otherwise the whole remainder is the
                // last item.
                if (!(pos < zE.S())) {
                    item = zE.Y(zE.M(rest, zE.S(), pos - zE.S()));
                    rest = zE.Y(zE.O(rest, pos + 1));
                }
                else {
                    item = rest;
                    rest = "";
                }
                // A repeated name only sets its bit again. Any unknown name throws zi, so nothing
                // is returned for that input.
                if (SBStrUtils.__Global.StringEquals(item, "usep7mextensionforextendedcades", true)) flags |= 1; else if (SBStrUtils.__Global.StringEquals(item, "encodeiri", true)) flags |= 2; else throw new zi(1048580, "Invalid value");
            }
            return flags;
        }
        /// <summary>
        /// Bits other than 1 and 2 are ignored, and 0 yields an empty string. Example: 3 becomes
        /// UseP7MExtensionForExtendedCAdES,EncodeIRI.
        /// </summary>
        public static string Ie(int flags) {
            string result = "";
            if ((1 & flags) > 0) result = "UseP7MExtensionForExtendedCAdES";
            if ((2 & flags) > 0) {
                if (!zE.l(result)) result += ",";
                result += "EncodeIRI";
            }
            return result;
        }
    }
}
