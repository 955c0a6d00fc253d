/*
 * Maps cipher names to numeric algorithm codes and back, and gives a key length in bits per code.
 * Each lookup ends in a fixed value for unknown input: 65535, Unknown or 0.
 * ArchivedFile.LoadFromZipEntry uses AlgorithmToName for strong-encrypted entries.
 */
using System;

namespace sbx200m
{
    public class ArchiveAlgorithms
    {
        /// <summary>
        /// Tries each code in turn, accepting either the name lj.DD gives for that code or the
        /// listed aliases; for example 3DES168 and 3DES both give 26115. Anything unmatched returns
        /// 65535.
        /// </summary>
        public static UInt32 AlgorithmFromName(String a)
        {
            if (SBStrUtils.__Global.StringEquals(a, lj.DD(26113), true) || SBStrUtils.__Global.StringEquals(a, "DES", true)) return 26113;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26115), true) || SBStrUtils.__Global.StringEquals(a, "3DES168", true) || SBStrUtils.__Global.StringEquals(a, "3DES", true)) return 26115;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26121), true) || SBStrUtils.__Global.StringEquals(a, "3DES112", true)) return 26121;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26126), true) || SBStrUtils.__Global.StringEquals(a, "AES128", true)) return 26126;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26127), true) || SBStrUtils.__Global.StringEquals(a, "AES192", true)) return 26127;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26128), true) || SBStrUtils.__Global.StringEquals(a, "AES256", true)) return 26128;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26370), true) || SBStrUtils.__Global.StringEquals(a, "RC2", true)) return 26370;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26400), true) || SBStrUtils.__Global.StringEquals(a, "BLOWFISH", true)) return 26400;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26401), true) || SBStrUtils.__Global.StringEquals(a, "TWOFISH", true)) return 26401;
            else if (SBStrUtils.__Global.StringEquals(a, lj.DD(26625), true) || SBStrUtils.__Global.StringEquals(a, "RC4", true)) return 26625;
            else return 65535;
        }

        /// <summary>
        /// Gives the short names that AlgorithmFromName also accepts as aliases, so 26126 gives
        /// AES128; unlisted codes give Unknown.
        /// </summary>
        public static String AlgorithmToName(UInt32 a)
        {
            switch (a)
            {
                case 26113:
                    return "DES";
                case 26114:
                    return "RC2";
                case 26115:
                    return "3DES";
                case 26121:
                    return "3DES112";
                case 26126:
                    return "AES128";
                case 26127:
                    return "AES192";
                case 26128:
                    return "AES256";
                case 26370:
                    return "RC2";
                case 26400:
                    return "BLOWFISH";
                case 26401:
                    return "TWOFISH";
                case 26625:
                    return "RC4";
            }
            return "Unknown";
        }

        /// <summary>
        /// Fixed key size per code, for example 26115 gives 192 and 26121 gives 128; unlisted codes
        /// give 0.
        /// </summary>
        public static UInt32 AlgorithmKeyBits(UInt32 a)
        {
            switch (a)
            {
                case 26113:
                    return 64;
                case 26114:
                    return 64;
                case 26115:
                    return 192;
                case 26121:
                    return 128;
                case 26126:
                    return 128;
                case 26127:
                    return 192;
                case 26128:
                    return 256;
                case 26370:
                    return 64;
                case 26400:
                    return 128;
                case 26401:
                    return 128;
                case 26625:
                    return 64;
            }
            return 0;
        }
    }
}
