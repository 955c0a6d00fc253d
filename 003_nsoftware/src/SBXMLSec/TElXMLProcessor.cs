// Written from its callers (absent from the first commit): the base of the XML encryption processors
// (SBXMLEnc.TElXMLEncProcessor) with the key data, key name and provider manager they share, and the KeyInfo entries the
// encryption side names: a symmetric key (its key material), a retrieval method (URI). Derived keys
// (ConcatKDF/PBKDF2 agreement) are a declaration: their key is never derived here, so a document using one cannot be
// decrypted ("no key").
using SBXMLCore;

namespace SBXMLSec
{
	public class TElXMLProcessor : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal TElXMLKeyInfoData FKeyData;
		protected internal string FKeyName = "";

		public TElXMLProcessor(SBBaseClasses.Component AOwner)
		{
		}

		public string InternalObjectID { get { return ""; } }

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		public TElXMLKeyInfoData KeyData
		{
			get { return FKeyData; }
			set { FKeyData = value; }
		}

		public string KeyName
		{
			get { return FKeyName; }
			set { FKeyName = value ?? ""; }
		}

		protected internal static int LengthOf(byte[] A) { return A == null ? 0 : A.Length; }

		protected internal static int LengthOf(string S) { return S == null ? 0 : S.Length; }
	}

	public class TElXMLKeyInfoSymmetricData : TElXMLKeyInfoData
	{
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FKey;

		public TElXMLKeyInfoSymmetricData(bool OwnResources) : this(OwnResources, null, null)
		{
		}

		public TElXMLKeyInfoSymmetricData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov)
		{
			FKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial(Manager, Prov);
		}

		public SBSymmetricCrypto.TElSymmetricKeyMaterial Key { get { return FKey; } }
	}

	public class TElXMLKeyInfoDerivedKeyData : TElXMLKeyInfoData
	{
		protected internal SBSymmetricCrypto.TElSymmetricKeyMaterial FKey = new SBSymmetricCrypto.TElSymmetricKeyMaterial();

		public TElXMLKeyInfoDerivedKeyData(bool OwnResources) : base(OwnResources)
		{
		}

		public SBSymmetricCrypto.TElSymmetricKeyMaterial Key { get { return FKey; } }
	}

	public class TElXMLKeyInfoRetrievalMethod : TElXMLKeyInfoItem
	{
		public string URI = "";
		public string RetrievalType = "";

		public TElXMLKeyInfoRetrievalMethod(bool OwnResources) : base(OwnResources)
		{
		}

		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			URI = ((TElXMLDOMElement)Element)["URI"];
			RetrievalType = ((TElXMLDOMElement)Element)["Type"];
		}
	}
}

namespace SBXMLSec
{
	// Minimal declaration: a PGP key as KeyInfo data (the first-commit PGPData class is part of the absent
	// SBXMLSec key-info unit and needs the PGP key units): only the keys the encryption processor reads.
	public class TElXMLKeyInfoPGPData : TElXMLKeyInfoData
	{
		public SBPGPKeys.TElPGPCustomPublicKey PublicKey;
		public SBPGPKeys.TElPGPCustomSecretKey SecretKey;

		public TElXMLKeyInfoPGPData(bool OwnResources) : base(OwnResources) { }
	}
}
