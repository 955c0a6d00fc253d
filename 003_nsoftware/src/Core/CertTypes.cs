/*
 * Integer codes for certificate types: unknown, personal or CA.
 */
namespace Core
{
    [ClassName("CertTypes")]
	public class CertTypes /* enum */
	{
		public const int
			Unknown = 0,
			Personal = 1,
			Ca = 2;
	}
}
