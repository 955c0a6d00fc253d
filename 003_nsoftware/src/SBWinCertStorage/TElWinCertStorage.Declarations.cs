// Minimal declaration: the first-commit TElWinCertStorage.cs (CryptoAPI system stores, Windows-only) stays out.
// Only the members the storage engine names; creating one raises "unsupported", so a system:// storage fails to open.
namespace SBWinCertStorage
{
	public class TElWinCertStorage : SBCustomCertStorage.TElMemoryCertStorage
	{
		public TElWinCertStorage(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			throw new SBCustomCertStorage.EElCertStorageError("System certificate stores are not supported");
		}

		public TElWinCertStorage() : this(null)
		{
		}

		public void PreloadCertificates()
		{
			throw new SBCustomCertStorage.EElCertStorageError("System certificate stores are not supported");
		}

		public TSBStorageAccessType AccessType { get; set; }
		public bool ReadOnly { get; set; }
		public SBStringList.TElStringList SystemStores { get; } = new SBStringList.TElStringList();

		public void Add(SBX509.TElX509Certificate Certificate, bool BindToExistingPrivateKey, string StoreName, string PrivateKeyContainerName)
		{
			throw new SBCustomCertStorage.EElCertStorageError("System certificate stores are not supported");
		}

		public void Add(SBX509.TElX509Certificate Certificate, string StoreName, bool CopyPrivateKey, bool Exportable, bool Protected)
		{
			throw new SBCustomCertStorage.EElCertStorageError("System certificate stores are not supported");
		}

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			public void GetAvailableStores(SBStringList.TElStringList Stores, TSBStorageAccessType AccessType)
			{
				throw new SBCustomCertStorage.EElCertStorageError("System certificate stores are not supported");
			}
		}
	}
}
