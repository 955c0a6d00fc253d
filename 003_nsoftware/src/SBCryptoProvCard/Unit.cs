/*
 * Declares two memberless classes, with Unit deriving from __Global.
 */
namespace SBCryptoProvCard
{
	public class __Global
	{
	}

	public class Unit : __Global
	{
	}
}
