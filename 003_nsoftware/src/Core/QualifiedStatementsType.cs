/*
 * Integer codes for qualified statements: none, basic or extended.
 */
namespace Core
{
    [ClassName("QualifiedStatementsType")]
	public class QualifiedStatementsType /* enum */
	{
		public const int
			None = 0,
			Basic = 1,
			Extended = 2;
	}
}
