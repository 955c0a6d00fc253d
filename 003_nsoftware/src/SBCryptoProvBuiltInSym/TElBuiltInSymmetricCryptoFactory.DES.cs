// Written for the build: the built-in factory's registration of the first-commit DES and 3DES classes
// (SBBuiltInCryptoEngines.cs, over the written SBDES unit) and the written RC2 class (TElBuiltInRC2SymmetricCrypto.cs).
namespace SBCryptoProvBuiltInSym
{
	public partial class TElBuiltInSymmetricCryptoFactory
	{
		partial void RegisterDESClasses()
		{
			RegisterClass(TElBuiltInDESSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance);
			RegisterClass(TElBuiltInRC2SymmetricCrypto.MetaClass.Instance);
		}
	}
}
