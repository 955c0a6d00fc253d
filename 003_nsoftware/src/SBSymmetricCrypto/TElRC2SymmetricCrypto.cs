// Written from its caller (SBPKCS12's RC2 PBE): the RC2 crypto class is absent from the first commit. Only the constructor called:
// RC2 by algorithm code through the provider (the built-in provider's written TElBuiltInRC2SymmetricCrypto).
namespace SBSymmetricCrypto
{
	public class TElRC2SymmetricCrypto : TElSymmetricCrypto
	{
		public TElRC2SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(SBConstants.__Global.SB_ALGORITHM_CNT_RC2, Mode, CryptoProvider)
		{
		}
	}
}
