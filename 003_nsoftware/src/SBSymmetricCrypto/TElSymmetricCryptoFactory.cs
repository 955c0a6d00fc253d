// Written from its callers (TElSymmetricCrypto.EncryptBuffer/DecryptBuffer, SBPKCS5.TElPKCS5PBE): the symmetric crypto factory
// and the RC4 and 3DES (SBX509) crypto classes are absent from the first commit (only the members called). The factory gives a crypto for an
// algorithm the provider supports, the RC4 class for RC4, and null otherwise (its callers test for null).
namespace SBSymmetricCrypto
{
	public class TElSymmetricCryptoFactory : SBBaseClasses.TSBDisposableBase
	{
		public TElSymmetricCryptoFactory()
		{
		}

		/// <summary>Held for the SBMessages chunked encrypting stream; the cryptos come from the default provider.</summary>
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get; set; }

		public TElSymmetricCrypto CreateInstance(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault)
		{
			if (!TElSymmetricCrypto.IsAlgorithmSupported(AlgID))
				return null;
			if (AlgID == TElRC4SymmetricCrypto.SB_ALGORITHM_CNT_RC4)
				return new TElRC4SymmetricCrypto(AlgID, Mode, null, null);
			return new TElSymmetricCrypto(AlgID, Mode);
		}

		/// <summary>The default key and block lengths in bytes of a cipher (the mail writer's S/MIME key size); false for an
		/// unknown algorithm.</summary>
		public bool GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			switch (AlgID)
			{
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES128: KeyLen = 16; BlockLen = 16; return true;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES192: KeyLen = 24; BlockLen = 16; return true;
				case SBConstants.__Global.SB_ALGORITHM_CNT_AES256: KeyLen = 32; BlockLen = 16; return true;
				case SBConstants.__Global.SB_ALGORITHM_CNT_3DES: KeyLen = 24; BlockLen = 8; return true;
				case SBConstants.__Global.SB_ALGORITHM_CNT_DES: KeyLen = 8; BlockLen = 8; return true;
				case TElRC4SymmetricCrypto.SB_ALGORITHM_CNT_RC4: KeyLen = 16; BlockLen = 1; return true;
				default: return false;
			}
		}
	}

	/// <summary>RC4 through the provider; a positive SkipKeystreamBytes discards that many keystream bytes first.</summary>
	public class TElRC4SymmetricCrypto : TElSymmetricCrypto
	{
		internal const int SB_ALGORITHM_CNT_RC4 = 28673;

		public TElRC4SymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}

		/// <summary>The mode-only form SBPKCS12's RC4 PBE calls.</summary>
		public TElRC4SymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(SB_ALGORITHM_CNT_RC4, Mode, CryptoProvider)
		{
		}

		public int SkipKeystreamBytes { get; set; }
	}

	/// <summary>3DES (EDE) through the provider: the OID form SBX509's PVK/PKCS#12 key decryption uses. The built-in provider has
	/// no 3DES, so construction raises the base's "Unsupported algorithm".</summary>
	public class TEl3DESSymmetricCrypto : TElSymmetricCrypto
	{
		public TEl3DESSymmetricCrypto(byte[] AlgOID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgOID, Mode, CryptoProvider)
		{
		}

		/// <summary>The mode-only form the SSH key storage calls (its SSH1 key blob); 3DES by algorithm code.</summary>
		public TEl3DESSymmetricCrypto(TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(SBConstants.__Global.SB_ALGORITHM_CNT_3DES, Mode, CryptoProvider)
		{
		}

		/// <summary>By algorithm code through a provider manager (SBXMLEnc's 3DES key wrap).</summary>
		public TEl3DESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
	}

	/// <summary>AES through the provider by algorithm code (the SSH key storage's key encryption).</summary>
	public class TElAESSymmetricCrypto : TElSymmetricCrypto
	{
		public TElAESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode = TSBSymmetricCryptoMode.cmDefault, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, CryptoProvider)
		{
		}

		/// <summary>By algorithm code through a provider manager (the office standard encryption handler).</summary>
		public TElAESSymmetricCrypto(int AlgID, TSBSymmetricCryptoMode Mode, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider CryptoProvider = null)
			: base(AlgID, Mode, Manager, CryptoProvider)
		{
		}
	}
}
