/*
 * Maps cipher names to numeric codes, maps codes back to names, and gives a fixed number for each
 * code. Each method is a standalone static lookup with its own fallback for input it does not
 * know.
 */
using sbw;

using sbx220w;

namespace sbx220w {
	public class QfH {
		/// <summary>
		/// Tests the name against two strings per code, the zE.Gi text for that code and a plain
		/// alias, and returns the first code that matches. For example, "3DES168" and "3DES" both
		/// give 26115. Any name that matches nothing, null included, falls through to 65535.
		/// </summary>
		public static uint V(string name) {
			
			if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26113), true) || SBStrUtils.__Global.StringEquals(name, "DES", true)) {
				return 26113;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26115), true) || SBStrUtils.__Global.StringEquals(name, "3DES168", true) || SBStrUtils.__Global.StringEquals(name, "3DES", true)) {
				return 26115;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26121), true) || SBStrUtils.__Global.StringEquals(name, "3DES112", true)) {
				return 26121;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26126), true) || SBStrUtils.__Global.StringEquals(name, "AES128", true)) {
				return 26126;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26127), true) || SBStrUtils.__Global.StringEquals(name, "AES192", true)) {
				return 26127;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26128), true) || SBStrUtils.__Global.StringEquals(name, "AES256", true)) {
				return 26128;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26370), true) || SBStrUtils.__Global.StringEquals(name, "RC2", true)) {
				return 26370;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26400), true) || SBStrUtils.__Global.StringEquals(name, "BLOWFISH", true)) {
				return 26400;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26401), true) || SBStrUtils.__Global.StringEquals(name, "TWOFISH", true)) {
				return 26401;
			} else if (SBStrUtils.__Global.StringEquals(name, zE.Gi(26625), true) || SBStrUtils.__Global.StringEquals(name, "RC4", true)) {
				return 26625;
			}
			
			return 65535;
		}
		
		/// <summary>
		/// Reverse lookup of V, but not a one-to-one inverse. Both 26114 and 26370 give "RC2",
		/// while V maps "RC2" only to 26370, and the alias "3DES168" comes back as "3DES". Any
		/// other code gives "Unknown".
		/// </summary>
		public static string R(uint algorithm) {
			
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
		/// Returns a fixed number for each code that R knows, e.g. 192 for 26115 and 128 for 26121.
		/// Any other code, including V's fallback 65535, gives 0.
		/// </summary>
		public static uint J(uint algorithm) {
			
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
		
		public QfH() {
		}
	}
}
