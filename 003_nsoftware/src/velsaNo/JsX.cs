/*
 * Turns cipher names into numeric codes and back, gives a size value for each code, and maps a
 * partial flag and mode numbers onto fixed result and operation codes. All of this is done by
 * stateless static lookups. K, q and R share one code table, so a code K returns can be passed to
 * q and R.
 */
namespace velsaNo {
	public class JsX {
		/// <summary>
		/// M returns ResultPartial when its flag is set and ResultFull otherwise.
		/// </summary>
		private const int ResultPartial = 0;
		private const int ResultFull = 1;

		/// <summary>
		/// These are the modes s, I, Y and X recognise; any other mode, including 1, maps to
		/// OperationOther.
		/// </summary>
		private const int ModeProcess = 0;
		private const int ModeVerify = 2;
		private const int ModeSign = 3;

		/// <summary>
		/// These are the operation codes the mode mappers return.
		/// </summary>
		private const int OperationProcess = 4097;
		private const int OperationOther = 4098;
		private const int OperationVerify = 4099;
		private const int OperationSign = 4100;

		/// <summary>
		/// Each branch accepts either the string aT.qC gives for that code or one or more literal
		/// names, so "3DES168" and "3DES" both give 26115. A name that matches no branch gives
		/// 65535, for which q reports "Unknown" and R returns 0. For example, "AES192" returns
		/// 26127; q(26127) is then "AES192" and R(26127) is 192.
		/// </summary>
		public static uint K(string name) {
			if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26113), true)) ? (SBStrUtils.__Global.StringEquals(name, "DES", true)) : true) return (uint)(26113);
			else if (!(!(SBStrUtils.__Global.StringEquals(name, aT.qC(26115), true)) ? (SBStrUtils.__Global.StringEquals(name, "3DES168", true)) : true) ? (SBStrUtils.__Global.StringEquals(name, "3DES", true)) : true) return (uint)(26115);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26121), true)) ? (SBStrUtils.__Global.StringEquals(name, "3DES112", true)) : true) return (uint)(26121);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26126), true)) ? (SBStrUtils.__Global.StringEquals(name, "AES128", true)) : true) return (uint)(26126);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26127), true)) ? (SBStrUtils.__Global.StringEquals(name, "AES192", true)) : true) return (uint)(26127);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26128), true)) ? (SBStrUtils.__Global.StringEquals(name, "AES256", true)) : true) return (uint)(26128);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26370), true)) ? (SBStrUtils.__Global.StringEquals(name, "RC2", true)) : true) return (uint)(26370);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26400), true)) ? (SBStrUtils.__Global.StringEquals(name, "BLOWFISH", true)) : true) return (uint)(26400);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26401), true)) ? (SBStrUtils.__Global.StringEquals(name, "TWOFISH", true)) : true) return (uint)(26401);
			else if (!(SBStrUtils.__Global.StringEquals(name, aT.qC(26625), true)) ? (SBStrUtils.__Global.StringEquals(name, "RC4", true)) : true) return (uint)(26625);
			else return 65535u;
		}

		/// <summary>
		/// This is the reverse of K. Codes 26114 and 26370 both come back as "RC2", but K only
		/// yields 26370 for that name, so K(q(26114)) is 26370.
		/// </summary>
		public static string q(uint algorithm) {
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
		/// Returns 64, 128, 192 or 256 for each code q names, and 0 for any other code. For
		/// example, 26115 ("3DES") gives 192, while 26121 ("3DES112") gives 128.
		/// </summary>
		public static uint R(uint algorithm) {
			switch (algorithm) {
				case 26113:
					return 64u;
				case 26114:
					return 64u;
				case 26115:
					return 192u;
				case 26121:
					return 128u;
				case 26126:
					return 128u;
				case 26127:
					return 192u;
				case 26128:
					return 256u;
				case 26370:
					return 64u;
				case 26400:
					return 128u;
				case 26401:
					return 128u;
				case 26625:
					return 64u;
			}
			return 0u;
		}

		/// <summary>
		/// M(true) is 0 and M(false) is 1.
		/// </summary>
		public static int M(bool partial) {
			if (partial) return ResultPartial; else return ResultFull;
		}

		/// <summary>
		/// For example, mode 2 gives 4099, while mode 1 or any unlisted value gives 4098.
		/// </summary>
		public static int s(int mode) {
			switch (mode) {
				case ModeProcess:
					return OperationProcess;
				case ModeVerify:
					return OperationVerify;
				case ModeSign:
					return OperationSign;
			}
			return OperationOther;
		}

		/// <summary>
		/// I, Y and X use the same table as s and return identical results for every input.
		/// </summary>
		public static int I(int mode) {
			switch (mode) {
				case ModeProcess:
					return OperationProcess;
				case ModeVerify:
					return OperationVerify;
				case ModeSign:
					return OperationSign;
			}
			return OperationOther;
		}

		public static int Y(int mode) {
			switch (mode) {
				case ModeProcess:
					return OperationProcess;
				case ModeVerify:
					return OperationVerify;
				case ModeSign:
					return OperationSign;
			}
			return OperationOther;
		}

		public static int X(int mode) {
			switch (mode) {
				case ModeProcess:
					return OperationProcess;
				case ModeVerify:
					return OperationVerify;
				case ModeSign:
					return OperationSign;
			}
			return OperationOther;
		}

	}

}
