namespace Core
{
	/// <summary>
	/// Security-related SSH utilities.
	/// </summary>
	public class AuthenticationHelper
	{
		// Sets one bit for each index from typeAuth up to typeAuthResult (indices 0 to 6)
		public static short BuildBitMask(int typeAuth, int typeAuthResult) {
			short result = 0;
			// Each bit i is set only when typeAuth <= i <= typeAuthResult; for example typeAuth 2
			// and typeAuthResult 4 give 0x1C. An empty or inverted range gives 0, and indices
			// above 6 are ignored.
			if (typeAuth <= 0 && typeAuthResult >= 0) {
				result |= 1;
			}
			if (typeAuth <= 1 && typeAuthResult >= 1) {
				result |= 2;
			}
			if (typeAuth <= 2 && typeAuthResult >= 2) {
				result |= 4;
			}
			if (typeAuth <= 3 && typeAuthResult >= 3) {
				result |= 8;
			}
			if (typeAuth <= 4 && typeAuthResult >= 4) {
				result |= 0x10;
			}
			if (typeAuth <= 5 && typeAuthResult >= 5) {
				result |= 0x20;
			}
			if (typeAuth <= 6 && typeAuthResult >= 6) {
				result |= 0x40;
			}
			return result;
		}

		// Returns a known authentication type unchanged and reports an error for any other value
		public static int ValidateAuthType(int authType) {
			// Only the single-bit values 1, 2, 4, 8, 16 and 128 pass; combined masks and 32 or 64
			// are rejected.
			switch (authType) {
				case 1:
					return 1;
				case 2:
					return 2;
				case 4:
					return 4;
				case 8:
					return 8;
				case 16:
					return 16;
				case 128:
					return 128;
				default:
					ValueUtilities.ThrowWithCode(31457282, "Invalid authentication type: " + ValueUtilities.IntToString(authType));
					// This return only satisfies the compiler after ThrowWithCode.
					return 1;
			}
		}
	}
}
