/*
 * Integer codes for read-only, read-write or admin PKCS#11 sessions.
 */
namespace Core
{
    [ClassName("PKCS11SessionType")]
	public class PKCS11SessionType /* enum */
	{
		public const int
			ReadOnly = 0,
			ReadWrite = 1,
			Admin = 2;
	}
}
