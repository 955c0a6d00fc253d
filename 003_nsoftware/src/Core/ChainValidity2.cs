/*
 * Integer codes for chain validity, including an indeterminate outcome.
 */
namespace Core
{
    [ClassName("ChainValidity")]
	public class ChainValidity2  /* enum */
	{
		public const int
			Unknown = 0,
			Valid = 1,
			Invalid = 2,
			Indeterminate = 3;
	}
}
