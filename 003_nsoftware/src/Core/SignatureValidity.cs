/*
 * Integer codes for signature validity outcomes, with Unknown as zero.
 */
namespace Core
{
    [ClassName("SignatureValidity")]
	public class SignatureValidity  /* enum */
	{
		public const int
			Unknown = 0,
			Valid = 1,
			Invalid = 2,
			Indeterminate = 3,
			Expired = 4,
			Untrusted = 5;
	}
}
