/*
 * Integer codes for chain element kinds, with Undefined as zero.
 */
namespace Core
{
    [ClassName("ChainElementKind")]
	public class ChainElementKind  /* enum */
	{
		public const int
			Undefined = 0,
			Certificate = 1, 
			Crl = 2, 
			Ocsp = 3;
	}
}
