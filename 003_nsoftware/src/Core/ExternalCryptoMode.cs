/*
 * Integer codes for external crypto modes, numbered 0 to 4.
 */
namespace Core
{
    [ClassName("ExternalCryptoMode")]
	public class ExternalCryptoMode /* enum */
	{
		public const int
			Disabled = 0,
			Automatic = 1,
			Manual = 2,
			Hybrid = 3,
			Exclusive = 4;
	}
}
