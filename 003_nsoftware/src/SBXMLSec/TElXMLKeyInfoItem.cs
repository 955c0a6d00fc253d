// Written from its callers (absent from the first commit): the bases of the KeyInfo entries (SBXMLSec): an
// item reads itself from and writes itself to its XML node; key data items (RSA, X.509, HMAC, EC ...) hold the key
// material their subclasses load, with the crypto provider (manager) they were created for.
using SBXMLCore;

namespace SBXMLSec
{
	public class TElXMLKeyInfoItem : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FOwnResources;

		public TElXMLKeyInfoItem(bool OwnResources)
		{
			FOwnResources = OwnResources;
		}

		// Whether the item frees the objects (certificate, storage, key) it is given.
		public bool OwnResources
		{
			get { return FOwnResources; }
			set { FOwnResources = value; }
		}

		public virtual void LoadFromXML(TElXMLDOMNode Element)
		{
		}

		public virtual TElXMLDOMNode SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter = null)
		{
			return null;
		}
	}

	public class TElXMLKeyInfoData : TElXMLKeyInfoItem
	{
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;

		public TElXMLKeyInfoData(bool OwnResources) : base(OwnResources)
		{
		}

		public TElXMLKeyInfoData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources)
		{
			FCryptoProviderManager = Manager;
			FCryptoProvider = Prov;
		}

		public virtual TElXMLKeyInfoData.MetaClass GetMetaClass()
		{
			return TElXMLKeyInfoData.MetaClass.Instance;
		}

		// Creates key data of the class it stands for.
		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected internal MetaClass() { }

			public virtual System.Type ActualType() { return typeof(TElXMLKeyInfoData); }

			public virtual object @new(bool OwnResources) { return new TElXMLKeyInfoData(OwnResources); }

			public virtual object @new(bool AOwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov)
			{
				return new TElXMLKeyInfoData(AOwnResources, Manager, Prov);
			}
		}
	}

	public class TElXMLKeyInfoAsymmetricData : TElXMLKeyInfoData
	{
		public TElXMLKeyInfoAsymmetricData(bool OwnResources) : base(OwnResources)
		{
		}

		public TElXMLKeyInfoAsymmetricData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov)
		{
		}

		public new class MetaClass : TElXMLKeyInfoData.MetaClass
		{
			protected internal MetaClass() { }
		}
	}

	// Minimal declarations: KeyValue kinds whose first-commit classes are absent (DSA, GOST R 34.10-2001, DH)
	// or not built (EC: TElXMLKeyInfoECData.cs needs the EC domain/curve XML forms): loading one raises "unsupported".
	public class TElXMLKeyInfoUnsupportedData : TElXMLKeyInfoAsymmetricData
	{
		public TElXMLKeyInfoUnsupportedData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov)
		{
		}

		public override void LoadFromXML(TElXMLDOMNode Element)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}
	}

	public class TElXMLKeyInfoDSAData : TElXMLKeyInfoUnsupportedData
	{
		public TElXMLKeyInfoDSAData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov) { }
	}

	public class TElXMLKeyInfoGOST2001Data : TElXMLKeyInfoUnsupportedData
	{
		public TElXMLKeyInfoGOST2001Data(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov) { }
	}

	public class TElXMLKeyInfoECData : TElXMLKeyInfoUnsupportedData
	{
		public TElXMLKeyInfoECData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov) { }
	}

	public class TElXMLKeyInfoDHData : TElXMLKeyInfoUnsupportedData
	{
		public TElXMLKeyInfoDHData(bool OwnResources, SBCryptoProv.TElCustomCryptoProviderManager Manager, SBCryptoProv.TElCustomCryptoProvider Prov) : base(OwnResources, Manager, Prov) { }
	}

	// Algorithm parameters of a digest or signature method (the element under DigestMethod/SignatureMethod).
	public class TElXMLAlgorithmParameters : SBXMLCore.TElXMLCustomElement
	{
		public virtual SBCryptoProv.TElCPParameters GetCryptoProviderParameters()
		{
			return null;
		}

		public virtual TElXMLAlgorithmParameters Clone()
		{
			return new TElXMLAlgorithmParameters();
		}
	}

	// GOST R 34.11-94 digest parameters (cpxmlsec ParametersR3411): reading them is not supported.
	public class TElXMLGOSTR3411Parameters : TElXMLAlgorithmParameters
	{
		public override TElXMLAlgorithmParameters Clone()
		{
			return new TElXMLGOSTR3411Parameters();
		}

		public override void LoadFromXML(TElXMLDOMElement Element)
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "Not implemented");
		}
	}
}
