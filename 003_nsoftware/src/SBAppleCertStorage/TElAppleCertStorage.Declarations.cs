// Minimal declaration: the Apple keychain storage (macOS Security framework) is absent from the build. Only the
// members the storage engine names; creating one raises "unsupported", so an apple:// or macos:// storage fails to open.
namespace SBAppleCertStorage
{
	// (br) The outcome of a system-trust evaluation (the validator's AppleStorageEvResult).
	public delegate void TSBAppleTrustEvaluatedEvent(object Sender, int Result, string ResultString);

	public class TElAppleCertStorage : SBCustomCertStorage.TElMemoryCertStorage
	{
		public TElAppleCertStorage(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			throw new SBCustomCertStorage.EElCertStorageError("Apple keychain storages are not supported");
		}

		public bool ReadOnly { get; set; }
		public string LastPassword { get; set; }
		public SBStringList.TElStringList Keychains { get; } = new SBStringList.TElStringList();

		public void OpenKeychainByIndex(int Index)
		{
			throw new SBCustomCertStorage.EElCertStorageError("Apple keychain storages are not supported");
		}

		// (br) The certificate validator's system-trust evaluation (an Apple storage can never be created here).
		public bool EvaluateTrust(int Index, System.DateTime ValidityMoment, bool ForSSL, TSBAppleTrustEvaluatedEvent OnResult)
		{
			throw new SBCustomCertStorage.EElCertStorageError("Apple keychain storages are not supported");
		}

		public bool EvaluateTrust(SBX509.TElX509Certificate Certificate, System.DateTime ValidityMoment, bool ForSSL, TSBAppleTrustEvaluatedEvent OnResult)
		{
			throw new SBCustomCertStorage.EElCertStorageError("Apple keychain storages are not supported");
		}

		public int Add(SBX509.TElX509Certificate Certificate, bool CopyPrivateKey, bool BindToExistingPrivateKey)
		{
			throw new SBCustomCertStorage.EElCertStorageError("Apple keychain storages are not supported");
		}

		public new class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			public void CreateKeychain(string Path, string Password)
			{
				throw new SBCustomCertStorage.EElCertStorageError("Apple keychain storages are not supported");
			}
		}
	}
}
