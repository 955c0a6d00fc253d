/*
 * Empty public class deriving from this namespace's __Global.
 */
using SBAES;
using SBBufferUtils;
using SBConstants;
using SBCryptoProv;
using SBStrUtils;
namespace SBCryptoProvBuiltInSym
{
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}
}
