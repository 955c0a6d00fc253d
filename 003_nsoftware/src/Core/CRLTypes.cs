/*
 * Named integer codes for full and delta CRL types.
 */
namespace Core
{
    [ClassName("CRLTypes")]
	public class CRLTypes /* enum */
	{
		public const int
			Full = 0,
			Delta = 1;
	}
}
