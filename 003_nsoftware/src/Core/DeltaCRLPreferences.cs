/*
 * Integer codes for whether delta CRLs are ignored or used.
 */
namespace Core
{
    [ClassName("DeltaCRLPreferences")]
	public class DeltaCRLPreferences  /* enum */
	{
		public const int
			Ignore = 0,
			Use = 1;
	}
}
