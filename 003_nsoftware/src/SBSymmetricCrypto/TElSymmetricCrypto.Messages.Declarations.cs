// Minimal declarations: the GOST 28147-89 and ChaCha20-Poly1305 cryptos SBMessages' chunked encrypting stream names
// (the first-commit classes are absent; the built-in provider has neither cipher). Settings held; construction raises the
// base's "Unsupported algorithm".
namespace SBSymmetricCrypto
{
	public class TElGOST28147SymmetricCrypto : TElSymmetricCrypto
	{
		public TElGOST28147SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(28707, Mode, CryptoProvider)
		{
		}

		public byte[] ParamSet { get; set; }
		public bool UseKeyMeshing { get; set; }
	}

	public class TElAEADChaCha20Poly1305SymmetricCrypto : TElSymmetricCrypto
	{
		public TElAEADChaCha20Poly1305SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, CryptoProvider)
		{
		}

		public SBPoly1305.TSBPoly1305Mode Poly1305Mode { get; set; }
		public byte[] AAD { get; set; }
		public byte[] Tag { get { return new byte[0]; } }
	}
}

namespace SBPoly1305
{
	public enum TSBPoly1305Mode
	{
		pmDefault
	}
}
