/*
 * Authentication types as single-bit flags, so several combine with OR, e.g. Password|PublicKey =
 * 3.
 */
namespace Core {
	[ClassName("AuthType")]
	public class AuthTypeFlags {
		public const int Password = 1;
		public const int PublicKey = 2;
		public const int Keyboard = 4;
		public const int Certificate = 8;
		public const int Gssapi = 16;
		public const int Agent = 32;
		public const int HostBased = 64;
		public const int Smartcard = 128;
	}
}
