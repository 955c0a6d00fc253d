/*
 * Unit adds no members; it only derives from SBPKCS7Utils.__Global.
 */
namespace SBPKCS7Utils
{
	public class Unit : SBPKCS7Utils.__Global
	{
	}
}
