/*
 * Integer codes for certificate status: unknown, good or revoked.
 */
namespace Core
{
    [ClassName("CertStatus")]
	public class CertStatus2 /* enum */
	{
		public const int
			csUnknown = 0,
			csGood = 1,
			csRevoked = 2;
	}
}
