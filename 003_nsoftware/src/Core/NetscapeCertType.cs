/*
 * Netscape certificate type codes numbered 0 to 6 in sequence, not bit flags.
 */
namespace Core
{
    [ClassName("NetscapeCertType")]
	public class NetscapeCertType  //enum
	{
		public const int
			None = 0,
			SslClient = 1,
			SslServer = 2,
			Smime = 3,
			ObjectSigning = 4,
			Reserved = 5,
			SslCa = 6;
	}
}
