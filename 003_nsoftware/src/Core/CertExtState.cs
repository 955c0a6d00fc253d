/*
 * Integer codes for an extension state: unknown, valid or invalid.
 */
namespace Core
{
    [ClassName("CertExtState")]
	public class CertExtState /* enum */
	{
		public const int
			Unknown = 0,
			Valid = 1,
			Invalid = 2;
	}
}
