/*
 * Converts between cipher names and numeric algorithm codes, and gives a key bit length for each
 * code. d accepts, for each code, either the name jV.jE returns for that code or fixed aliases. It
 * returns 65535 when nothing matches. n and V fall back to "Unknown" and 0 for codes they do not
 * list.
 */
namespace sbx220k {
	public class bXR {

		public static uint d(string name) {
			// Several aliases map to one code. d("3DES168") and d("3DES") both return 26115, which
			// n turns into "3DES" and V into 192.
			if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26113), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "DES", true))
				) return 26113;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26115), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "3DES168", true)) ||
				(SBStrUtils.__Global.StringEquals(name, "3DES", true))
				) return 26115;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26121), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "3DES112", true))
				) return 26121;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26126), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "AES128", true))
				) return 26126;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26127), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "AES192", true))
				) return 26127;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26128), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "AES256", true))
				) return 26128;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26370), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "RC2", true))
				) return 26370;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26400), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "BLOWFISH", true))
				) return 26400;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26401), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "TWOFISH", true))
				) return 26401;else if (
				(SBStrUtils.__Global.StringEquals(name, jV.jE(26625), true)) ||
				(SBStrUtils.__Global.StringEquals(name, "RC4", true))
				) return 26625;else return 65535;
		}

		/// <summary>
		/// d accepts each name returned here except "Unknown".
		/// </summary>
		public static string n(uint algorithm) {
			switch (algorithm) {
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
		/// Unlisted codes, including the 65535 that d returns for unknown names, give 0.
		/// </summary>
		public static uint V(uint algorithm) {
			switch (algorithm) {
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
