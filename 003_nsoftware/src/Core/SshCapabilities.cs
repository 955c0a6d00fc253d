/*
 * SSH capabilities as single-bit flags, e.g. Sftp|Shell = 5.
 */
namespace Core {
	[ClassName("SSHCapabilities")]
	public class SshCapabilities {
		public const int Sftp = 1;
		public const int Scp = 2;
		public const int Shell = 4;
		public const int Tunnel = 8;
		public const int Compression = 16;
	}
}
