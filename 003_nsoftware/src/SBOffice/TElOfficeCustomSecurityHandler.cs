using System;
using System.IO;
using SBOfficeCommon;

namespace SBOffice
{
	/// <summary>
	/// The office security-handler bases (absent from the first commit, written from the handlers that derive from
	/// them): the crypto provider manager the handlers pass to their hash/cipher objects, and the members each
	/// handler overrides.
	/// </summary>
	public abstract class TElOfficeCustomSecurityHandler : SBBaseClasses.TSBComponentBase
	{
		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;

		public TElOfficeCustomSecurityHandler(SBBaseClasses.TSBComponentBase Owner) : base()
		{
		}

		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get { return FCryptoProviderManager; }
			set { FCryptoProviderManager = value; }
		}

		protected internal abstract TElOfficeCustomSecurityHandler NewInstance();

		public abstract string GetName();

		public abstract void Reset();

		public abstract MetaClass GetMetaClass();

		public abstract class MetaClass
		{
			public abstract Type ActualType();

			public abstract object @new(SBBaseClasses.TSBComponentBase Owner);

			public abstract object @new();
		}
	}

	/// <summary>An encryption handler: which encryption versions of which document format it reads.</summary>
	public abstract class TElOfficeCustomEncryptionHandler : TElOfficeCustomSecurityHandler
	{
		public TElOfficeCustomEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		protected internal abstract bool IsEncryptionVersionSupported(TSBOfficeVersion Version, TSBOfficeDocumentFormat DocumentFormat);

		public new abstract class MetaClass : TElOfficeCustomSecurityHandler.MetaClass
		{
		}
	}

	/// <summary>An Open XML encryption handler: its EncryptionInfo version and record, the EncryptedPackage transforms and the data-space transform info.</summary>
	public abstract class TElOfficeOpenXMLCustomEncryptionHandler : TElOfficeCustomEncryptionHandler
	{
		public TElOfficeOpenXMLCustomEncryptionHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner)
		{
		}

		protected internal abstract TSBOfficeVersion GetEncryptionVersionInfo();

		protected internal abstract void LoadFromStream(Stream Stream);

		protected internal abstract void SaveToStream(Stream Stream);

		protected internal abstract void DecryptStream(Stream Source, Stream Dest);

		protected internal abstract void EncryptStream(Stream Source, Stream Dest);

		protected internal abstract void WriteEncryptionTransformInfo(Stream Stream);

		public new abstract class MetaClass : TElOfficeCustomEncryptionHandler.MetaClass
		{
		}
	}
}
