// Written from its callers (Core.SftpComponent and Core.SshSession report the session's key bits from it): the
// cipher key length in bits by SSH_EA_ id, absent from the first commit: the key size each cipher name of SSH2CipherStrings
// stands for (RFC 4253/4344/5647; chacha20-poly1305 keys its cipher with 256 bits, none has none).
namespace SBSSHConstants
{
	public partial class __Global
	{
		public static readonly int[] SSH2CipherKeyLengths = {
			192, 128, 256, 192, 128, 256, 192, 128, 256, 192, 128, 128, 128, 128, 0, 64,
			128, 192, 256, 192, 256, 128, 192, 256, 128, 192, 256, 128, 128, 128, 256,
			128, 256, 128, 256, 256, 256 };
	}
}
