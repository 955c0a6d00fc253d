/*
 * Authentication mode values, where zero means none and one password.
 */
namespace Core {
	[ClassName("SftpAuthMode")]
	public class SftpAuthModes {
		public const int None = 0;
		public const int Password = 1;
	}
}
